/*
 * Wraps a Sense4 hardware key behind a device-independent base class. It holds a table of control
 * codes, flags and status values, plus helpers built on a few abstract native operations that a
 * subclass supplies. Most helpers allocate a 256-byte output buffer and send one control code
 * through Control. They then turn the returned status into a bool, a number or a struct, and fall
 * back to a sentinel such as 0, an empty string or a max value when the call fails. GetDogBaseInfo
 * opens the device, runs a full round of queries, resets and closes it in one pass.
 * GetDogBaseInfoWithoutOpen runs the same queries but leaves opening and closing to the caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LORMELIN.PluginDog
{
    public abstract class Sense4Dog
    {
        /// <summary>
        /// Control codes for the indicator light; LedOn, LedOff and LedWink each send one of them
        /// through Control.
        /// </summary>
        public static uint S4_LED_UP = 0x4;
        public static uint S4_LED_DOWN = 0x8;
        public static uint S4_LED_WINK = 0x28;

        /// <summary>
        /// Control codes used by the query and setup helpers below; each of those helpers passes
        /// exactly one of these to Control.
        /// </summary>
        public static uint S4_GET_DEVICE_TYPE = 0x25; //获取加密锁型号
        public static uint S4_GET_SERIAL_NUMBER = 0x26;//获取加密锁序列号
        public static uint S4_GET_VM_TYPE = 0x27;//获取加密锁虚拟机类型
        public static uint S4_GET_DEVICE_USABLE_SPACE = 0x29;//获取加密锁可用空间
        public static uint S4_SET_DEVICE_ID = 0x2A;//设置加密锁设备编号
        public static uint S4_RESET_DEVICE = 0x02; //重置设备
        public static uint S4_DF_AVAILABLE_SPACE = 0x31;//获取当前目录下可用空间
        public static uint S4_EF_INFO = 0x32;//取得某文件的大小和类型
        public static uint S4_SET_USB_MODE = 0x41;//设置USB运行模式
        public static uint S4_SET_HID_MODE = 0x42;//设置HID运行模式
        public static uint S4_GET_CUSTOMER_NAME = 0x2B;//获取加密锁厂商标识
        public static uint S4_GET_MANUFACTURE_DATE = 0x2C;//获取加密锁生产日期
        public static uint S4_GET_CURRENT_TIME = 0x2D;//获取加密锁系统时间


        /// <summary>
        /// Device kinds compared against the first reply byte that GetDeviceType returns;
        /// IsLocalDevice tests for S4_LOCAL_DEVICE.
        /// </summary>
        public static uint S4_LOCAL_DEVICE = 0x00;	// 加密锁为USB本地锁
        public static uint S4_MASTER_DEVICE = 0x80;	// 加密锁为网络锁的主锁
        public static uint S4_SLAVE_DEVICE = 0xC0;	// 加密锁为网络锁的从锁

        public static uint S4_VM_51 = 0x00;				// 加载51虚拟机
        public static uint S4_VM_251_BINARY = 0x01;		// 加载251虚拟机，加载251执行代码文件（.TCD)
        public static uint S4_VM_251_SOURCE = 0x02;		// 加载251虚拟机，加载251代码文件 (.TSC)

        /// <summary>
        /// PIN kinds passed to VerifyPin; DevLogin pairs S4_DEV_PIN with 24 bytes and UserLogin
        /// pairs S4_USER_PIN with 8 bytes.
        /// </summary>
        public static uint S4_USER_PIN = 0xA1;			// 用户口令
        public static uint S4_DEV_PIN = 0xA2;			// 开发商口令
        public static uint S4_AUTHEN_PIN = 0xA3;			// 完全授权口令

        public static uint S4_RSA_PUBLIC_FILE = 0x06;		// RSA 公钥文件
        public static uint S4_RSA_PRIVATE_FILE = 0x07;		// RSA 私钥文件
        public static uint S4_EXE_FILE = 0x08;		// 代码文件
        public static uint S4_DATA_FILE = 0x09;		// 数据文件

        /// <summary>
        /// Directory creation flags for CreateDir; CreateRootDir passes S4_CREATE_ROOT_DIR with a
        /// size of 0.
        /// </summary>
        public static uint S4_CREATE_NEW = 0xA5;				// 创建后无文件内容
        public static uint S4_UPDATE_FILE = 0xA6;			// 在已存在文件上创建
        public static uint S4_KEY_GEN_RSA_FILE = 0xA7;		// 创建密匙对文件
        public static uint S4_SET_LICENCES = 0xA8;			// 设置授权编码，该功能为S2所有，请勿使用
        public static uint S4_CREATE_ROOT_DIR = 0xAB;		// 创建根目录
        public static uint S4_CREATE_SUB_DIR = 0xAC;			// 创建子目录
        //SP2.0以后支持的创建目录标志
        public static uint S4_CREATE_MODULE = 0xAD;			//创建模块目录

        // 创建文件时附加标志
        public static uint S4_FILE_READ_WRITE = 0x00;		// FileFlags可读可写(EXE默认可执行)
        public static uint S4_FILE_EXECUTE_ONLY = 0x100;		// FileFlags仅可执行
        //SP2.0以后支持的创建文件标志
        public static uint S4_CREATE_PEDDING_FILE = 0x2000;	// 创建待写保存文件

        // 错误码
        public static uint S4_SUCCESS = 0x00;					// 操作成功
        /// <summary>
        /// The helpers in this class only tell S4_SUCCESS (zero) apart from every other status; the
        /// enumeration code in the subclass also looks for S4_INSUFFICIENT_BUFFER.
        /// </summary>
        public static uint S4_UNPOWERED = 0x01;				// 加密锁未插入
        public static uint S4_INVALID_PARAMETER = 0x02;		// 无效参数
        public static uint S4_COMM_ERROR = 0x03;				// 加密锁通信失败
        public static uint S4_PROTOCOL_ERROR = 0x04;			// 通信协议错误
        public static uint S4_DEVICE_BUSY = 0x05;				// 系统忙，无法执行操作
        public static uint S4_KEY_REMOVED = 0x06;				// 加密锁被拔出
        public static uint S4_INSUFFICIENT_BUFFER = 0x11;	// 用户缓冲区太小
        public static uint S4_NO_LIST = 0x12;					// 无加密锁列表
        public static uint S4_GENERAL_ERROR = 0x13;			// 一般错误
        public static uint S4_UNSUPPORTED = 0x14;				//通信协议版本不兼容
        public static uint S4_DEVICE_TYPE_MISMATCH = 0x20;	// 加密锁型号不匹配
        public static uint S4_FILE_SIZE_CROSS_7FFF = 0x21;	// 文件大小超过7FFF限制
        public static uint S4_DEVICE_UNSUPPORTED = 0x6A81;		// 加密锁不支持的操作
        public static uint S4_FILE_NOT_FOUND = 0x6A82;			// 文件或目录没找到
        public static uint S4_INSUFFICIENT_SECU_STATE = 0x6982;// 未登录的操作
        public static uint S4_DIRECTORY_EXIST = 0x6901;			// 目录已存在
        public static uint S4_FILE_EXIST = 0x6A80;				// 文件已存在
        public static uint S4_INSUFFICIENT_SPACE = 0x6A84;		// 剩余空间不够
        public static uint S4_OFFSET_BEYOND = 0x6B00;			// 文件操作越界
        public static uint S4_PIN_BLOCK = 0x6983;				// 口令已锁死
        public static uint S4_FILE_TYPE_MISMATCH = 0x6981;		// 文件类型不匹配
        public static uint S4_CRYPTO_KEY_NOT_FOUND = 0x9403;		// 无效密钥
        public static uint S4_APPLICATION_TEMP_BLOCK = 0x6985;	// 某个应用处于临时锁死状态
        public static uint S4_APPLICATION_PERM_BLOCK = 0x9303;	// API应用永久锁死
        public static int S4_DATA_BUFFER_LENGTH_ERROR = 0x6700;	// 数据缓冲区长度错误
        //返回值自定义，非Sense4错误码
        public static uint S4_CODE_RANGE = 0x10000;				// 超出ROM空间
        public static uint S4_CODE_RESERVED_INST = 0x20000;	// 保留指令
        public static uint S4_CODE_RAM_RANGE = 0x40000;		// 超出RAM空间
        public static uint S4_CODE_BIT_RANGE = 0x80000;		// 超出BIT空间
        public static uint S4_CODE_SFR_RANGE = 0x100000;		// 超出SFR空间
        public static uint S4_CODE_XRAM_RANGE = 0x200000;		// 超出外部扩展RAM空间

        /// <summary>
        /// GetDeviceType and SetDeviceID return this value in place of a device status when they
        /// cannot produce one.
        /// </summary>
        public static uint S4_ERROR_UNKNOWN = 0xFFFFFFFF;		// Sense4内部错误


        /// <summary>
        /// Share modes that OpenEx copies into S4OPENINFO.dwShareMode.
        /// </summary>
        public static uint S4_EXCLUSIZE_MODE = 0x00;			//单独访问加密锁
        public static uint S4_SHARE_MODE = 0x01;				//共享访问指定加密锁

        /// <summary>
        /// Passed by reference to the native open-with-options call; OpenEx sets dwS4OpenInfoSize
        /// to 8, the size of the two uint fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct S4OPENINFO
        {
            public uint dwS4OpenInfoSize;
            public uint dwShareMode;
        }

        /// <summary>
        /// Native operations a subclass routes to the device; each returns a raw status code in
        /// which S4_SUCCESS means success.
        /// </summary>
        public abstract uint Open();
        public abstract uint OpenEx(bool shareMode);
        public abstract uint Close();
        public abstract uint Control(uint ctlCode, byte[] inBuff, uint inBuffLen, byte[] outBuff, uint outBuffLen, ref uint BytesReturned);
        public abstract uint CreateDir(string DirID, uint DirSize, uint Flags);
        public abstract uint ChangeDir(string Path);
        public abstract uint EraseDir(string DirID);
        public abstract uint VerifyPin(byte[] Pin, uint PinLen, uint PinType);
        public abstract uint ChangePin(byte[] OldPin, uint OldPinLen, byte[] NewPin, uint NewPinLen, uint PinType);
        public abstract uint WriteFile(string FileID, uint Offset, byte[] Buffer, uint BufferSize, uint FileSize, ref uint BytesWritten, uint Flags, uint FileType);
        public abstract uint Execute(string FileID, byte[] InBuffer, uint InbufferSize, byte[] OutBuffer, uint OutBufferSize, ref uint BytesReturned);
        public abstract uint GetIndex();
        public abstract uint GetVersion();
        /// <summary>
        /// Supplies the device ID bytes that the string and number overloads below all build on.
        /// </summary>
        public abstract bool GetDeviceID(out byte[] deviceID);

        /// <summary>
        /// Renders the ID as hex with no separators: bytes 0x01, 0xAB become "01-AB" from
        /// BitConverter, then "01AB" once the dashes are removed. On failure the out value is an
        /// empty string, not null.
        /// </summary>
        public virtual bool GetDeviceIDHexString(out string deviceID)
        {
            if (GetDeviceID(out byte[] bytes))
            {
                deviceID = BitConverter.ToString(bytes).Replace("-", "");
                return true;
            }
            else
            {
                deviceID = "";
                return false;
            }
        }
         
        /// <summary>
        /// Drops the success flag; an empty string signals failure.
        /// </summary>
        public virtual string GetDeviceIDHexString()
        {
            GetDeviceIDHexString(out string deviceID);
            return deviceID;
        }

        /// <summary>
        /// Decodes the ID bytes as UTF-8 text and strips NUL characters, so an ID stored as "AB"
        /// followed by six zero bytes comes back as "AB".
        /// </summary>
        public virtual string GetDeviceIDString()
        {
            if (GetDeviceID(out byte[] deviceID))
            {
                return Encoding.UTF8.GetString(deviceID).Replace("\0", "");
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Reads the first 8 ID bytes as a ulong in the machine's byte order; on a little-endian
        /// machine the bytes 01 00 00 00 00 00 00 00 give 1. A failed lookup yields ulong.MaxValue.
        /// </summary>
        public virtual ulong GetDeviceID()
        {
            if (GetDeviceID(out byte[] deviceID))
            {
                return BitConverter.ToUInt64(deviceID,0);
            }
            else
            {
                return ulong.MaxValue;
            }
        }

        /// <summary>
        /// True only for S4_SUCCESS; any other value, including the custom code-range bits, counts
        /// as failure.
        /// </summary>
        public static bool IsOK(uint ret)
        {
            return ret == S4_SUCCESS;
        }

        /// <summary>
        /// Control gets a 256-byte output buffer whose contents are never read; only the returned
        /// status decides the result.
        /// </summary>
        public bool LedOn()
        {
            byte[] outBuff = new byte[0x100];
            uint returnLen = 0;
            return Control(Sense4Dog.S4_LED_UP, null, 0, outBuff, 0x100, ref returnLen) == Sense4Dog.S4_SUCCESS;
        }

        public bool LedOff()
        {
            byte[] outBuff = new byte[0x100];
            uint returnLen = 0;
            return Control(Sense4Dog.S4_LED_DOWN, null, 0, outBuff, 0x100, ref returnLen) == Sense4Dog.S4_SUCCESS;
        }

        /// <summary>
        /// Only the first byte of the 512-byte input buffer, the blink frequency (default 4), is
        /// declared through inBuffLen = 1.
        /// </summary>
        public bool LedWink(byte frequency = 4)
        {
            byte[] inBuff = new byte[0x200];
            inBuff[0] = frequency;
            byte[] outBuff = new byte[0x100];
            outBuff[0] = 0xff;
            outBuff[1] = 0x01;
            outBuff[2] = 0x02;
            uint returnLen = 0;
            return Control(Sense4Dog.S4_LED_WINK, inBuff, 1, outBuff, 0x100, ref returnLen) == Sense4Dog.S4_SUCCESS;
        }

        /// <summary>
        /// Null PINs and PINs shorter than 24 bytes are refused without a device call; longer
        /// arrays pass, but only their first 24 bytes are declared to VerifyPin.
        /// </summary>
        public bool DevLogin(byte[] pin)
        {
            if (pin == null || pin.Length < 24)
            {
                return false;
            }
            return VerifyPin(pin, 24, Sense4Dog.S4_DEV_PIN) == Sense4Dog.S4_SUCCESS;
        }

        public bool DevLogin(string pin)
        {
            return false;
        }

        /// <summary>
        /// Same rule as DevLogin with 8 bytes: shorter or null arrays return false at once, and
        /// only the first 8 bytes of longer ones are declared.
        /// </summary>
        public bool UserLogin(byte[] pin)
        {
            if (pin == null || pin.Length < 8)
            {
                return false;
            }
            return VerifyPin(pin, 8, Sense4Dog.S4_USER_PIN) == Sense4Dog.S4_SUCCESS;
        }

        /// <summary>
        /// The string is encoded as UTF-8, so "12345678" gives the 8 bytes needed while "1234567"
        /// is refused before any device call. A null string makes GetBytes throw.
        /// </summary>
        public bool UserLogin(string pin)
        {
            return UserLogin(Encoding.UTF8.GetBytes(pin));
        }

        /// <summary>
        /// Passes a single backslash as the path, the same root name CreateRootDir uses.
        /// </summary>
        public bool ChangeToRootDir()
        {
            return ChangeDir("\\") == Sense4Dog.S4_SUCCESS;
        }

        /// <summary>
        /// Hands EraseDir a null directory ID and reports only whether the status is S4_SUCCESS.
        /// </summary>
        public bool EraseRootDir()
        {
            return EraseDir(null) == Sense4Dog.S4_SUCCESS;
        }

        public bool CreateRootDir()
        {
            return CreateDir("\\", 0, Sense4Dog.S4_CREATE_ROOT_DIR) == Sense4Dog.S4_SUCCESS;
        }

        /// <summary>
        /// Returns the first reply byte widened to uint, for comparison with the device kind
        /// constants. A failed call returns S4_ERROR_UNKNOWN, which no single byte value can equal.
        /// </summary>
        public uint GetDeviceType()
        {
            byte[] outbuff = new byte[0x100];
            uint bytesReturned = 0;
            uint status = Control(Sense4Dog.S4_GET_DEVICE_TYPE, null, 0, outbuff, 0x100, ref bytesReturned);
            if (status != S4_SUCCESS)
                return Sense4Dog.S4_ERROR_UNKNOWN;
            return outbuff[0];
        }

        /// <summary>
        /// A failed query yields S4_ERROR_UNKNOWN rather than 0, so an unreachable device is not
        /// reported as local.
        /// </summary>
        public bool IsLocalDevice()
        {
            return GetDeviceType() == Sense4Dog.S4_LOCAL_DEVICE;
        }

        /// <summary>
        /// Succeeds only when the device reports exactly 8 bytes. The out array is the whole
        /// 256-byte buffer, so readers must take only its first 8 bytes, as the overloads below do.
        /// </summary>
        public bool GetSerialNumber(out byte[] serialNumber)
        {
            byte[] outbuff = new byte[0x100];
            uint bytesReturned = 0;
            uint status = Control(Sense4Dog.S4_GET_SERIAL_NUMBER, null, 0, outbuff, 0x100, ref bytesReturned);

            if (status == S4_SUCCESS && bytesReturned == 8)
            {
                serialNumber = outbuff;
                return true;
            }
            else
            {
                serialNumber = null;
                return false;
            }

        }

        /// <summary>
        /// Formats bytes 0 to 7 only; for example 00 11 22 33 44 55 66 77 becomes
        /// "0011223344556677".
        /// </summary>
        public bool GetSerialNumberHexString(out string serialNumber)
        {
            if (GetSerialNumber(out byte[] bytes))
            {
                serialNumber = BitConverter.ToString(bytes,0,8).Replace("-", "");
                return true;
            }
            else
            {
                serialNumber = "";
                return false;
            }
        }

        public string GetSerialNumberHexString()
        {
            GetSerialNumberHexString(out string serialNumber);
            return serialNumber;
        }

        /// <summary>
        /// Returns ulong.MaxValue on failure; byte order follows the machine, as in GetDeviceID.
        /// </summary>
        public ulong GetSerialNumber()
        {
            if (GetSerialNumber(out byte[] sn))
            {
                return BitConverter.ToUInt64(sn, 0);
            }
            else
            {
                return ulong.MaxValue;
            }
        }

        /// <summary>
        /// Reads only the first two reply bytes as a UInt16, so the result is at most 65535; 0 is
        /// also what a failed call returns.
        /// </summary>
        public uint GetDeviceUsableSpace()
        {
            byte[] outbuff = new byte[0x100];
            uint bytesReturned = 0;
            uint status = Control(Sense4Dog.S4_GET_DEVICE_USABLE_SPACE, null, 0, outbuff, 0x100, ref bytesReturned);

            if (status == S4_SUCCESS)
            {
                return BitConverter.ToUInt16(outbuff, 0);
            }
            return 0;
        }

        /// <summary>
        /// Same two-byte read as GetDeviceUsableSpace, but the control code asks about the current
        /// directory.
        /// </summary>
        public uint GetDFAvailableSpace()
        {
            byte[] outbuff = new byte[0x100];
            uint bytesReturned = 0;
            uint status = Control(Sense4Dog.S4_DF_AVAILABLE_SPACE, null, 0, outbuff, 0x100, ref bytesReturned);

            if (status == S4_SUCCESS)
            {
                return BitConverter.ToUInt16(outbuff, 0);
            }
            return 0;
        }

        /// <summary>
        /// Arrays shorter than 8 bytes return S4_ERROR_UNKNOWN without a device call; otherwise
        /// exactly the first 8 bytes are sent. Unlike the bool helpers, this returns the raw
        /// status.
        /// </summary>
        public uint SetDeviceID(byte[] deviceID)
        {
            if (deviceID == null || deviceID.Length < 8)
            {
                return Sense4Dog.S4_ERROR_UNKNOWN;
            }
            byte[] outbuff = new byte[0x100];
            uint bytesReturned = 0;
            return Control(Sense4Dog.S4_SET_DEVICE_ID, deviceID, 0x8, outbuff, 0x100, ref bytesReturned);
        }

        /// <summary>
        /// UTF-8 encoding decides the length: "ABCDEFGHIJ" sends "ABCDEFGH", and "ABC" is refused.
        /// </summary>
        public uint SetDeviceID(string deviceID)
        {
            
            return SetDeviceID(Encoding.UTF8.GetBytes(deviceID));
        }

        public bool ResetDevice()
        {
            byte[] outbuff = new byte[0x100];
            uint bytesReturned = 0;
            return Control(Sense4Dog.S4_RESET_DEVICE, null, 0, outbuff, 0x100, ref bytesReturned) == S4_SUCCESS;
        }

        /// <summary>
        /// True selects S4_SET_HID_MODE and false selects S4_SET_USB_MODE.
        /// </summary>
        public bool SetRunMode(bool useHIDMode = true)
        {
            byte[] outbuff = new byte[0x100];
            uint bytesReturned = 0;
            uint ctlCode = useHIDMode ? S4_SET_HID_MODE : S4_SET_USB_MODE;
            return Control(ctlCode, null, 0, outbuff, 0x100, ref bytesReturned) == S4_SUCCESS;
        }

        /// <summary>
        /// Follows the GetSerialNumber pattern but needs exactly 4 returned bytes; the out array is
        /// still the full 256-byte buffer.
        /// </summary>
        public bool GetCustomerName(out byte[] customerName)
        {
            byte[] outbuff = new byte[0x100];
            uint bytesReturned = 0;
            uint status = Control(Sense4Dog.S4_GET_CUSTOMER_NAME, null, 0, outbuff, 0x100, ref bytesReturned);

            if (status == S4_SUCCESS && bytesReturned == 4)
            {
                customerName = outbuff;
                return true;
            }
            else
            {
                customerName = null;
                return false;
            }
        }

        /// <summary>
        /// Formats bytes 0 to 3 only; for example 0A 0B 0C 0D becomes "0A0B0C0D".
        /// </summary>
        public bool GetCustomerNameHexString(out string customerName)
        {
            if (GetCustomerName(out byte[] bytes))
            {
                customerName = BitConverter.ToString(bytes,0,4).Replace("-", "");
                return true;
            }
            else
            {
                customerName = "";
                return false;
            }
        }

        public string GetCustomerNameHexString()
        {
            GetCustomerNameHexString(out string customerName);
            return customerName;
        }

        /// <summary>
        /// Returns uint.MaxValue on failure; the bytes are read in machine byte order.
        /// </summary>
        public uint GetCustomerName()
        {
            if (GetCustomerName(out byte[] bytes))
            {
                return BitConverter.ToUInt32(bytes, 0);
            }
            else
            {
                return uint.MaxValue;
            }
        }

        /// <summary>
        /// The UTF-8 bytes of the file ID must number at least 4; only the first 4 are sent.
        /// </summary>
        public bool GetEFInfo(string fileID,out EFInfo efInfo)
        {
            return GetEFInfo(Encoding.UTF8.GetBytes(fileID),out efInfo);
        }

        /// <summary>
        /// On any failure the out value is a default-constructed EFInfo, so callers must check the
        /// bool rather than the struct. On success the whole reply buffer goes to
        /// StructHelper.BytesToStruct.
        /// </summary>
        public bool GetEFInfo(byte[] fileID, out EFInfo efInfo)
        {
            if (fileID == null || fileID.Length < 4)
            {
                efInfo = new EFInfo();
                return false;
            }
            byte[] outbuff = new byte[0x100];
            uint bytesReturned = 0;
            uint status = Control(Sense4Dog.S4_EF_INFO, fileID, 0x4, outbuff, 0x100, ref bytesReturned);

            if (status == S4_SUCCESS)
            {
                efInfo = StructHelper.BytesToStruct<EFInfo>(outbuff);
                return true;
            }
            else
            {
                efInfo = new EFInfo();
                return false;
            }
        }

        /// <summary>
        /// The reply buffer is converted with StructHelper.BytesToStruct; a failed call returns
        /// false with a default struct.
        /// </summary>
        public bool GetManufactureDate(out S4_MANUFACTURE_DATE date)
        {
            byte[] outbuff = new byte[0x100];
            uint bytesReturned = 0;
            uint status = Control(Sense4Dog.S4_GET_MANUFACTURE_DATE, null, 0, outbuff, 0x100, ref bytesReturned);

            if (status == S4_SUCCESS)
            {
                date = StructHelper.BytesToStruct<S4_MANUFACTURE_DATE>(outbuff);
                return true;
            }
            else
            {
                date = new S4_MANUFACTURE_DATE();
                return false;
            }
        }

        /// <summary>
        /// Follows the same flow as GetManufactureDate, using the S4_GET_CURRENT_TIME code.
        /// </summary>
        public bool GetCurrentTime(out tm currentTime)
        {
            byte[] outbuff = new byte[0x100];
            uint bytesReturned = 0;
            uint status = Control(Sense4Dog.S4_GET_CURRENT_TIME, null, 0, outbuff, 0x100, ref bytesReturned);

            if (status == S4_SUCCESS)
            {
                currentTime = StructHelper.BytesToStruct<tm>(outbuff);
                return true;
            }
            else
            {
                currentTime = new tm();
                return false;
            }
        }

        /// <summary>
        /// The reset result is ignored, so Close is still attempted after a failed reset.
        /// </summary>
        public void ResetAndClose()
        {
            ResetDevice();
            Close();
        }

        /// <summary>
        /// Individual query failures do not throw; they leave sentinels such as S4_ERROR_UNKNOWN,
        /// ulong.MaxValue, 0 or an empty string in the fields. Any exception raised along the way
        /// is logged and turns into a null result.
        /// </summary>
        public DogBaseInfo GetDogBaseInfo()
        {
            try
            {
                DogBaseInfo dogInfo = new DogBaseInfo();

                Open();

                dogInfo.type = GetDeviceType();
                dogInfo.serialNumberHexString = GetSerialNumberHexString();
                dogInfo.serialNumber = GetSerialNumber();
                dogInfo.usableSpace = GetDeviceUsableSpace();
                dogInfo.dfAvailableSpace = GetDFAvailableSpace();
                dogInfo.customerName = GetCustomerNameHexString();
                dogInfo.index = GetIndex();
                dogInfo.version = GetVersion();
                dogInfo.deviceID = GetDeviceID();
                dogInfo.deviceIDHexString = GetDeviceIDHexString();

                // Date and time are written straight into the DogBaseInfo fields as out arguments;
                // after a failed query they hold default structs.
                GetManufactureDate(out dogInfo.date);
                GetCurrentTime(out dogInfo.time);

                // Reset, then Close, ends the session this method opened.
                ResetDevice();
                Close();

                return dogInfo;
            }
            catch(Exception e)
            {
                Log.Exception(e, "");
                return null;
            }
        }

        /// <summary>
        /// Runs the same queries as GetDogBaseInfo on a device the caller has already opened. It
        /// neither resets nor closes, so the caller keeps ownership of the session.
        /// </summary>
        public DogBaseInfo GetDogBaseInfoWithoutOpen()
        {
            try
            {
                DogBaseInfo dogInfo = new DogBaseInfo();

                dogInfo.type = GetDeviceType();
                dogInfo.serialNumberHexString = GetSerialNumberHexString();
                dogInfo.serialNumber = GetSerialNumber();
                dogInfo.usableSpace = GetDeviceUsableSpace();
                dogInfo.dfAvailableSpace = GetDFAvailableSpace();
                dogInfo.customerName = GetCustomerNameHexString();
                dogInfo.index = GetIndex();
                dogInfo.version = GetVersion();
                dogInfo.deviceID = GetDeviceID();
                dogInfo.deviceIDHexString = GetDeviceIDHexString();

                GetManufactureDate(out dogInfo.date);
                GetCurrentTime(out dogInfo.time);

                return dogInfo;
            }
            catch (Exception e)
            {
                Log.Exception(e, "");
                return null;
            }
        }
    }
}
