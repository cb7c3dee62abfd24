/*
 * Wraps a Sense4Dog and a user PIN and talks to the dongle by sending command packets to its
 * executable file dogExfID. Each packet starts with dogType, then an operation code, then
 * arguments. Every operation opens the device, blinks the LED, logs in with the user PIN, enters
 * the root directory, runs the command, then lights the LED and resets and closes the device, so
 * callers need not open it first. Data files are read in 250-byte pages with command 0xC1. The
 * read-write-data commands exchange fixed 120-byte blocks and answer with a YES or NO status byte.
 * Static helpers turn a string into an 8-byte MD5-mixed value, used as device ID and PIN, and list
 * the dongles whose stored device ID equals the one derived from their serial number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using LORMELIN.Algorithms;
using LORMELIN.Helper;

namespace LORMELIN.PluginDog
{
    /// <summary>
    /// 加密狗帮助
    /// </summary>
    public class DogHandle
    {
        #region 数据
        /// <summary>
        /// 读写数据最大长度
        /// </summary>
        public const int RWDataMaxLen = 120;
        /// <summary>
        /// 是
        /// </summary>
        public const byte YES = 0x88;
        /// <summary>
        /// 否
        /// </summary>
        public const byte NO = 0xDB;
        /// <summary>
        /// 0
        /// </summary>
        public const byte ZERO = 0x00;

        /// <summary>
        /// 加密狗指令文件ID
        /// </summary>
        public const string dogExfID = "e000";
        /// <summary>
        /// 加密狗指令文件ID - 最小值
        /// </summary>
        public const string dogExfIDMin = "e000";
        /// <summary>
        /// 加密狗指令文件ID - 最大值
        /// </summary>
        public const string dogExfIDMax = "efff";

        /// <summary>
        /// 默认的数据文件ID
        /// </summary>
        public const string defaultDataFileID = "d100";
        /// <summary>
        /// 数据文件ID - 最小值
        /// </summary>
        public const string dataFileIDMin = "d100";
        /// <summary>
        /// 数据文件ID - 最大值
        /// </summary>
        public const string dataFileIDMax = "dfff";

        /// <summary>
        /// 写入加密狗的填充字符从1开始编号。小于该值的数据不做处理
        /// </summary>
        public const byte fillByte = 0;
        /// <summary>
        /// 默认用户密钥
        /// </summary>
        public const string defaultUserPin = "12345678";
        /// <summary>
        /// 加密狗类型
        /// </summary>
        public const byte dogType = 0xCC;
        /// <summary>
        /// 默认的读取密钥
        /// </summary>
        public const byte readKey = 0xFC;
        #endregion

        #region 属性和构造
        /// <summary>
        /// 加密狗
        /// </summary>
        public Sense4Dog dog { get; private set; }

        /// <summary>
        /// 用户密钥
        /// </summary>
        private byte[] userPin;

        /// <summary>
        /// 加密狗句柄
        /// </summary>
        /// <param name="dog"></param>
        /// <param name="userPin"></param>
        public DogHandle(Sense4Dog dog, byte[] userPin = null)
        {
            this.dog = dog;
            // With no PIN given, the UTF-8 bytes of defaultUserPin are used, which is 8 bytes.
            // DogReader instead passes the 8 bytes derived by Create8BytesData.
            if (userPin == null) { userPin = Encoding.UTF8.GetBytes(defaultUserPin); }
            this.userPin = userPin;
        }
        #endregion

        #region FileID
        /// <summary>
        /// 检查文件ID是否有效
        /// </summary>
        /// <param name="fileID"></param>
        /// <returns></returns>
        public static bool FileIDIsValid(string fileID)
        {
            return FileIDIsValid(fileID, out _);
        }

        /// <summary>
        /// 检查文件ID是否有效
        /// </summary>
        /// <param name="fileID"></param>
        /// <param name="fid"></param>
        /// <returns></returns>
        public static bool FileIDIsValid(string fileID, out ushort fid)
        {
            fid = 0;
            // Exactly four characters are required, so "d100" passes the length test and "100"
            // fails.
            if (string.IsNullOrEmpty(fileID) || fileID.Length != 4) { return false; }
            // Parsed as hex without a "0x" prefix, and letters of either case are accepted. Text
            // such as "zzzz" fails here and returns false.
            if (ushort.TryParse(fileID, NumberStyles.HexNumber, NumberFormatInfo.CurrentInfo, out fid))
            {
                switch (fid)
                {
                    // These parsed IDs are refused even though they are valid hex, and fid is
                    // reset to 0 so the caller never sees a refused ID.
                    case 0x00:
                    case 0x15:
                    case 0x16:
                    case 0x18:
                    case 0x1E:
                    case 0x3F00:
                    case 0x3F01:
                    case 0x3F02:
                    case 0x3F03:
                    case 0x3F04:
                        {
                            fid = 0;
                            return false;
                        }
                    default:
                        return true;
                }
            }
            return false;
        }
        #endregion

        #region 读取文件
        /// <summary>
        /// 读取数据文件
        /// </summary>
        /// <param name="fileID">文件编号4位16进制文本。参考<see cref="DogHandle.dataFileIDMin"/>和<see cref="DogHandle.dataFileIDMax"/></param>
        /// <returns>读取到的文本</returns>
        public string ReadFile(string fileID)
        {
            return ReadFile(dog, userPin, fileID);
        }

        /// <summary>
        /// 读取数据文件
        /// </summary>
        /// <param name="fileID">文件编号4位16进制文本。参考<see cref="DogHandle.dataFileIDMin"/>和<see cref="DogHandle.dataFileIDMax"/></param>
        /// <param name="data">读取到的数据</param>
        /// <returns>是否成功。true：成功，false：失败</returns>
        public bool ReadFile(string fileID, out byte[] data)
        {
            return ReadFile(dog, userPin, fileID, out data);
        }

        /// <summary>
        /// 读取数据文件
        /// </summary>
        /// <param name="dog">加密狗</param>
        /// <param name="userPin">用户密钥</param>
        /// <param name="fileID">文件编号4位16进制文本。参考<see cref="DogHandle.dataFileIDMin"/>和<see cref="DogHandle.dataFileIDMax"/></param>
        /// <returns>读取到的文本</returns>
        private static string ReadFile(Sense4Dog dog, byte[] userPin, string fileID)
        {
            byte[] data;
            // Both failure and a null buffer become an empty string, so callers of the string
            // overload cannot tell an empty file from a failed read.
            if (!ReadFile(dog, userPin, fileID, out data) || data == null) { return ""; }
            return Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// 读取数据文件
        /// </summary>
        /// <param name="dog">加密狗</param>
        /// <param name="userPin">用户密钥</param>
        /// <param name="fileID">文件编号4位16进制文本。参考<see cref="DogHandle.dataFileIDMin"/>和<see cref="DogHandle.dataFileIDMax"/></param>
        /// <param name="data">读取到的数据</param>
        /// <returns>是否成功。true：成功，false：失败</returns>
        private static bool ReadFile(Sense4Dog dog, byte[] userPin, string fileID, out byte[] data)
        {
            // data stays null on any early exit before the buffer is allocated.
            data = null;
            try
            {
                //判断文件id
                if (!FileIDIsValid(fileID))
                {
                    // An invalid ID returns false before the device is opened.
                    return false;
                }

                //读取加密狗
                dog.Open();
                dog.LedWink(4);

                // If login or GetEFInfo fails, nothing is read and the method still goes on to
                // return true with data null. The string overload then yields "".
                if (dog.UserLogin(userPin))
                {
                    dog.ChangeToRootDir();

                    EFInfo efInfo;
                    if (dog.GetEFInfo(fileID, out efInfo))
                    {
                        data = new byte[efInfo.EfSize];//申请空间存储数据
                        // Reads are split into full 250-byte pages plus a remainder. For example,
                        // EfSize 600 gives pageCount 2, which covers 500 bytes.
                        var pageCount = (byte)(efInfo.EfSize / 250);//每次读取的长度为250【256-CLA -Ins -Index -Len】
                        for (byte i = 0; i < pageCount; i++)
                        {
                            var pageData = ReadFile(dog, efInfo.EfID, i, 250);
                            if (pageData == null) { return false; }
                            // Page i is copied to offset i * 250 of the output buffer.
                            pageData.CopyTo(data, i * 250);
                        }
                        // For the 600-byte example this is 600 - 500 = 100, which is read as one
                        // last short page whose index equals pageCount.
                        var restDataLen = (byte)(efInfo.EfSize - pageCount * 250);//剩余数据长度不超过250
                        if (restDataLen > 0)
                        {
                            var restData = ReadFile(dog, efInfo.EfID, pageCount, restDataLen);
                            if (restData == null) { return false; }
                            restData.CopyTo(data, pageCount * 250);
                        }
                    }
                }
                // Runs both after a successful read and after a failed login, before the method
                // reports true.
                dog.LedOn();//关闭指示灯
                dog.ResetAndClose();//重置
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the device calls, is logged and reported as
                // false. data may then hold a partly filled buffer.
                Log.Exception(ex);
                return false;
            }
        }

        /// <summary>
        /// 读取加密狗-具体段
        /// </summary>
        /// <param name="dog"></param>
        /// <param name="fid">16位进制转换的10进制</param>
        /// <param name="index">每次读取一部分</param>
        /// <param name="len">读取的长度</param>
        /// <returns></returns>
        private static byte[] ReadFile(Sense4Dog dog, ushort fid, byte index, byte len)
        {
            // Packet layout: byte 0 is dogType, byte 1 is the read command 0xC1, bytes 2–3 are the
            // file ID, byte 4 is the page index and byte 5 is the requested length.
            var inBuffer = new byte[6];
            inBuffer[0] = dogType;
            inBuffer[1] = 0xC1;

            // BitConverter writes in host byte order. On a little-endian machine, 0xD100 becomes
            // the bytes 00 D1.
            BitConverter.GetBytes(fid).CopyTo(inBuffer, 2);

            inBuffer[4] = index;
            inBuffer[5] = len;

            var outBuffer = new byte[len];

            uint outBufferLen = 0;

            var ret = dog.Execute(dogExfID, inBuffer, (uint)inBuffer.Length, outBuffer, (uint)outBuffer.Length, ref outBufferLen);
            // A short reply counts as failure, so callers receive either exactly len bytes or
            // null.
            if (ret != Sense4Dog.S4_SUCCESS || outBufferLen != len) { return null; }

            return outBuffer;
        }
        #endregion

        #region 配置文件版本号
        /// <summary>
        /// 获取加密狗配置文件版本号
        /// </summary>
        /// <param name="dog"></param>
        /// <returns></returns>
        private static byte GetDogConfigVersion(Sense4Dog dog, byte[] userPin)
        {
            // Two-byte packet with operation 0x01. Exactly one reply byte is expected, and NO is
            // returned on any other outcome.
            var inBuffer = new byte[2];
            inBuffer[0] = dogType;//数据报头： 加密狗类型
            inBuffer[1] = 0x01;//数据报头：操作类型  0x01：查询加密狗配置文件版本号

            var outBuffer = new byte[1];//输出加密狗版本号

            uint outBufferLen = 0;

            var ret = Execute(dog, userPin, inBuffer, outBuffer, ref outBufferLen);
            if (ret != Sense4Dog.S4_SUCCESS || outBufferLen != 1) { return NO; }

            return outBuffer[0];
        }
        #endregion

        #region 辅助
        /// <summary>
        /// 获取hex
        /// </summary>
        /// <returns></returns>
        private static byte[] GetBytes(string value, int minLen, bool autoFillWhenLess, byte fillByte)
        {
            // The length is measured in UTF-8 bytes, not characters. A character outside ASCII
            // takes two or more bytes, so fewer characters fit in 120 bytes.
            var bytes = Encoding.UTF8.GetBytes(value);
            byte[] ret;
            // Only a short value with padding enabled is extended. For example, "abc" becomes 3
            // bytes plus 117 fillByte bytes. Longer values, or short values with padding disabled,
            // are returned unchanged and later fail the 120-byte length check.
            if (bytes.Length < minLen & autoFillWhenLess)
            {
                ret = new byte[minLen];
                bytes.CopyTo(ret, 0);
                for (int i = bytes.Length; i < minLen; i++)
                {
                    ret[i] = fillByte;
                }
            }
            else
            {
                ret = bytes;
            }
            return ret;
        }
        #endregion

        #region 读写数据
        /// <summary>
        /// 更新读写数据第三、四段的数据
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue">120字节数据</param>
        /// <param name="autoFillWhenLess">值长度不够自动补足</param>
        /// <returns></returns>
        public bool UpdateRWData(string oldValue, string newValue, bool autoFillWhenLess = true)
        {
            // Both values are prepared the same way. A value over 120 UTF-8 bytes, or a shorter
            // one with padding off, makes the private overload return NO.
            var oldd = GetBytes(oldValue, RWDataMaxLen, autoFillWhenLess, fillByte);
            var newd = GetBytes(newValue, RWDataMaxLen, autoFillWhenLess, fillByte);
            // True only when the dongle's status byte equals YES. A NO, any other byte, or any
            // failure gives false.
            return UpdateRWData(dog, userPin, oldd, newd) == YES;
        }

        /// <summary>
        /// 更新读写数据第三、四段的数据
        /// </summary>
        /// <param name="dog"></param>
        /// <param name="userPin"></param>
        /// <param name="data">120字节数据</param>
        /// <returns></returns>
        private static byte UpdateRWData(Sense4Dog dog, byte[] userPin, byte[] oldData, byte[] newData)
        {
            try
            {
                if (oldData.Length != RWDataMaxLen || newData.Length != RWDataMaxLen) { return NO; }

                // A 242-byte packet: a two-byte header, the old block at offsets 2–121 and the new
                // block at offsets 122–241.
                var inBuffer = new byte[2 + RWDataMaxLen * 2];
                inBuffer[0] = dogType;//数据报头： 加密狗类型
                inBuffer[1] = 0xC2;//数据报头： 操作类型 0xC2：更新加密狗的读写数据第三、四段的数据

                Array.Copy(oldData, 0, inBuffer, 2, RWDataMaxLen);
                Array.Copy(newData, 0, inBuffer, 2 + RWDataMaxLen, RWDataMaxLen);

                var outBuffer = new byte[1];

                uint outBufferLen = 0;

                var ret = Execute(dog, userPin, inBuffer, outBuffer, ref outBufferLen);
                // Any failed execution, or a reply length other than 1, is turned into NO rather
                // than an error code.
                if (ret != Sense4Dog.S4_SUCCESS || outBufferLen != 1) { return NO; }

                return outBuffer[0];
            }
            catch
            {
                return NO;
            }
        }

        /// <summary>
        /// 检查读写数据第三、四段的数据
        /// </summary>
        /// <param name="value"></param>
        /// <param name="autoFillWhenLess">值长度不够自动补足</param>
        /// <returns></returns>
        public bool CheckRWData(string value, bool autoFillWhenLess = true)
        {
            // The value is padded like UpdateRWData's values, so the same text must be given with
            // the same padding choice to match what was stored.
            byte[] data = GetBytes(value, RWDataMaxLen, autoFillWhenLess, fillByte);
            return CheckRWData(dog, userPin, data) == YES;
        }

        /// <summary>
        /// 检查读写数据第三、四段的数据
        /// </summary>
        /// <param name="dog"></param>
        /// <param name="userPin"></param>
        /// <param name="data">120字节数据</param>
        /// <returns></returns>
        private static byte CheckRWData(Sense4Dog dog, byte[] userPin, byte[] data)
        {
            try
            {
                if (data.Length != RWDataMaxLen) { return NO; }

                // A 122-byte packet: the two-byte header followed by the 120-byte block to
                // compare.
                var inBuffer = new byte[2 + RWDataMaxLen];
                inBuffer[0] = dogType;//数据报头： 加密狗类型
                inBuffer[1] = 0xC3;//数据报头： 操作类型 0xC3：检查加密狗的读写数据第三、四段的数据

                Array.Copy(data, 0, inBuffer, 2, RWDataMaxLen);

                var outBuffer = new byte[1];

                uint outBufferLen = 0;

                var ret = Execute(dog, userPin, inBuffer, outBuffer, ref outBufferLen);
                if (ret != Sense4Dog.S4_SUCCESS || outBufferLen != 1) { return NO; }

                return outBuffer[0];
            }
            catch
            {
                return NO;
            }
        }

        /// <summary>
        /// 擦除读写数据第三、四段的数据
        /// </summary>
        /// <param name="value"></param>
        /// <param name="autoFillWhenLess">值长度不够自动补足</param>
        /// <returns></returns>
        public bool ClearRWData(string value, bool autoFillWhenLess = true)
        {
            // The same padding rule as CheckRWData applies to the value sent with the erase
            // command.
            byte[] data = GetBytes(value, RWDataMaxLen, autoFillWhenLess, fillByte);
            return ClearRWData(dog, userPin, data) == YES;
        }

        /// <summary>
        /// 擦除读写数据第三、四段的数据
        /// </summary>
        /// <param name="dog"></param>
        /// <param name="userPin"></param>
        /// <param name="data">120字节数据</param>
        /// <returns></returns>
        private static byte ClearRWData(Sense4Dog dog, byte[] userPin, byte[] data)
        {
            try
            {
                if (data.Length != RWDataMaxLen) { return NO; }

                // Same 122-byte layout as the check command, differing only in the operation code
                // 0xC4.
                var inBuffer = new byte[2 + RWDataMaxLen];
                inBuffer[0] = dogType;//数据报头： 加密狗类型
                inBuffer[1] = 0xC4;//数据报头： 操作类型 0xC4：擦除加密狗的读写数据第三、四段的数据

                Array.Copy(data, 0, inBuffer, 2, RWDataMaxLen);

                var outBuffer = new byte[1];

                uint outBufferLen = 0;

                var ret = Execute(dog, userPin, inBuffer, outBuffer, ref outBufferLen);
                if (ret != Sense4Dog.S4_SUCCESS || outBufferLen != 1) { return NO; }

                return outBuffer[0];
            }
            catch
            {
                return NO;
            }
        }

        /// <summary>
        /// 读取读写数据第三、四段的数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="rkey">读取密钥</param>
        /// <returns></returns>
        private bool ReadRWData(out string data, byte rkey)
        {
            data = null;
            var buffer = ReadRWData(dog, userPin, rkey);
            if (buffer == null) { return false; }
            // Trailing NUL characters are trimmed, which undoes zero padding. For example, "abc"
            // stored with 117 padding zeros reads back as "abc".
            data = Encoding.UTF8.GetString(buffer).TrimEnd('\0');
            return true;
        }

        /// <summary>
        /// 读取加密狗的读写数据第三、四段的数据
        /// </summary>
        /// <param name="dog"></param>
        /// <param name="userPin"></param>
        /// <param name="rkey">读取密钥</param>
        /// <returns></returns>
        private static byte[] ReadRWData(Sense4Dog dog, byte[] userPin, byte rkey)
        {
            try
            {
                // A three-byte packet whose last byte is the read key; the class's readKey
                // constant is the default key value.
                var inBuffer = new byte[3];
                inBuffer[0] = dogType;//数据报头： 加密狗类型
                inBuffer[1] = 0xC5;//数据报头： 操作类型 0xC5：查看加密狗的读写数据第三、四段的数据
                inBuffer[2] = rkey;//数据报头： 访问密钥

                var outBuffer = new byte[RWDataMaxLen];
                uint outBufferLen = 0;

                var ret = Execute(dog, userPin, inBuffer, outBuffer, ref outBufferLen);
                // Only a full 120-byte reply is accepted; anything shorter gives null.
                if (ret != Sense4Dog.S4_SUCCESS || outBufferLen != RWDataMaxLen) { return null; }

                return outBuffer;
            }
            catch
            {
                return null;
            }
        }
        #endregion

        #region 其他
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="dog"></param>
        /// <param name="userPin"></param>
        /// <param name="inBuffer"></param>
        /// <param name="outBuffer"></param>
        /// <param name="outBufferLen"></param>
        /// <returns></returns>
        private static uint Execute(Sense4Dog dog, byte[] userPin, byte[] inBuffer, byte[] outBuffer, ref uint outBufferLen)
        {
            // Stays as the unknown-error code when login fails, so the command is never sent in
            // that case.
            uint ret = Sense4Dog.S4_ERROR_UNKNOWN;
            dog.Open();
            dog.LedWink(4);
            // On a failed login the device is still lit and closed below before returning.
            if (dog.UserLogin(userPin))
            {
                dog.ChangeToRootDir();
                ret = dog.Execute(dogExfID, inBuffer, (uint)inBuffer.Length, outBuffer, (uint)outBuffer.Length, ref outBufferLen);
            }
            dog.LedOn();
            dog.ResetAndClose();
            return ret;
        }
        #endregion

        #region 帮助函数
        /// <summary>
        /// 自定义隐藏算法
        /// </summary>
        /// <returns></returns>
        public static byte[] Create8BytesData(string data)
        {
            // Null or empty input returns null, which GenerateDeviceID callers treat as a failure.
            if (string.IsNullOrEmpty(data)) { return null; }

            var d = string.Format("LORMELIN.Dog: {0}, DATA_MD5_32:{1} & Create8BytesData BY ABC", data, LORMELIN.Helper.MD5Helper.Get32(data));
            // The input is placed in a fixed template with its 32-character MD5, and that text
            // plus its Base64 MD5 is hashed again. The loop below reads hash bytes 0 to 15.
            var md5 = LORMELIN.Helper.MD5Helper.GetHash(string.Format("{0}: {1}", d, LORMELIN.Helper.MD5Helper.GetBase64(d)));

            var key = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
            var ret = new byte[8];
            // Each output byte j mixes the hash pair at positions 2j and 2j+1: t = sum + key[j] +
            // j, then (t * key[j]) mod 255. For example, j = 1 with bytes 100 and 200 gives t =
            // 303 and 606 mod 255 = 96. Because of the mod, no output byte is ever 255.
            for (int i = 0; i < 16; i += 2)
            {
                int j = i / 2;
                int t = md5[i] + md5[i + 1] + key[j] + j;
                ret[j] = (byte)((t * key[j]) % 0xFF);
            }
            return ret;
        }
        #endregion

        #region 加密狗设备ID
        /// <summary>
        /// 生成加密狗ID
        /// </summary>
        /// <returns></returns>
        public static byte[] GenerateDeviceID(Sense4Dog dog)
        {
            // Opens the device for the info read and closes it right after, even when
            // GetLORMELINDogs has already opened it.
            dog.Open();
            var dogInfo = dog.GetDogBaseInfo();
            dog.ResetAndClose();
            if (dogInfo == null) { return null; }
            // The ID depends only on the serial number's hex string, so it is stable for a given
            // device.
            return GenerateDeviceID(dogInfo.serialNumberHexString);
        }

        /// <summary>
        /// 生成加密狗ID
        /// </summary>
        /// <returns></returns>
        public static byte[] GenerateDeviceID(string data)
        {
            // The fixed prefix makes this input differ from other Create8BytesData inputs, such as
            // the user PIN derived from defaultUserPin.
            return Create8BytesData("GenerateDeviceID: " + data);
        }
        #endregion

        #region 加密狗获取
        /// <summary>
        /// 获取所有计算机上XCSJ加密狗
        /// </summary>
        /// <returns></returns>
        public static Sense4Dog[] GetLORMELINDogs()
        {
            var dogs = new List<Sense4Dog>();
            // Every enumerated device is tested, and only those whose stored ID matches the
            // derived one are kept.
            foreach (var dog in Sense4Dog32.Dogs())
            {
                dog.Open();
                var id = GenerateDeviceID(dog);
                if (id != null)
                {
                    // Reads the 8 derived bytes in host byte order. This must match how
                    // DogWriter.Write stored the same bytes through SetDeviceID.
                    var dogId = BitConverter.ToUInt64(id, 0);
                    if (dog.GetDeviceID() == dogId)
                    {
                        dogs.Add(dog);
                    }
                }
                // Every device, whether kept or not, is closed here, so the returned objects are
                // closed and later calls reopen them.
                dog.Close();
            }
            return dogs.ToArray();
        }

        /// <summary>
        /// 获取XCSJ第一个加密狗。
        /// （注意！此方法在由于XDreamer的功能开发者将XDreamer程序和自定义应用都会使用加密狗，此搜索到非预期或错误设备是正常的。
        /// 这会在有多个加密狗的环境中，无法区分应该使用哪个加密狗）
        /// </summary>
        public static Sense4Dog FirstOrDefaultLORMELINDog()
        {
            var dogs = GetLORMELINDogs();
            // The first match follows enumeration order, so with several matching devices the
            // chosen one depends on that order.
            if (dogs == null || dogs.Length == 0) { return null; }
            return dogs[0];
        }
        #endregion
    }
}
