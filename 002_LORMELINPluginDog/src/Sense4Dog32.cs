/*
 * Binds the abstract Sense4 wrapper to a 32-bit native Sense4 library through P/Invoke. Dogs asks
 * the library twice, first for the buffer size and then for the array of device contexts, and
 * wraps each context in its own object. Each override forwards to one native export and passes
 * that object's context by reference, so the library can update it and later calls see the change.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace LORMELIN.PluginDog
{
    public class Sense4Dog32 : Sense4Dog
    {
        /// <summary>
        /// Relative path to the x86 native library. P/Invoke loads it on the first call to any
        /// import below, so a missing file surfaces as an exception at that call.
        /// </summary>
        private const string DLL_PATH = @".\Plugin\x86\Sense4.dll";

        /// <summary>
        /// Marshals to 92 bytes: four 4-byte fields plus arrays of 12, 56 and 8 bytes. DogsCount
        /// and Dogs divide the enumeration size by this value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SENSE4_CONTEXT
        {
            public int dwIndex;
            public int dwVersion;
            public int hLock;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] reserve;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 56)]
            public byte[] bAtr;
            /// <summary>
            /// Holds the 8 device ID bytes that GetDeviceID copies out.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] bID;
            public uint dwAtrLen;
        }

        /// <summary>
        /// Per-instance copy of an enumerated context; every native call below takes it by
        /// reference.
        /// </summary>
        protected  SENSE4_CONTEXT sense4Context;

        /// <summary>
        /// Called first with a null array to learn the byte count needed, then again with an array
        /// of that size.
        /// </summary>
        [DllImport(Sense4Dog32.DLL_PATH, EntryPoint = "S4Enum")]
        private static extern uint S4Enum(
             [Out][MarshalAs(UnmanagedType.LPArray)] SENSE4_CONTEXT[] s4_context,
             ref uint size);

        [DllImport(Sense4Dog32.DLL_PATH, EntryPoint = "S4Open")]
        private static extern uint S4Open(ref SENSE4_CONTEXT s4_context);

        [DllImport(Sense4Dog32.DLL_PATH, EntryPoint = "S4OpenEx")]
        private static extern uint S4OpenEx(ref SENSE4_CONTEXT s4_context, ref S4OPENINFO s4OpenInfo);

        [DllImport(Sense4Dog32.DLL_PATH, EntryPoint = "S4Close")]
        private static extern uint S4Close(ref SENSE4_CONTEXT s4_context);

        [DllImport(Sense4Dog32.DLL_PATH, EntryPoint = "S4Control")]
        private static extern uint S4Control(ref SENSE4_CONTEXT s4Ctx,
                    uint ctlCode,
                    byte[] inBuff,
                    uint inBuffLen,
                    byte[] outBuff,
                    uint outBuffLen,
                    ref uint BytesReturned);

        [DllImport(Sense4Dog32.DLL_PATH, EntryPoint = "S4CreateDir")]
        private static extern uint S4CreateDir(ref SENSE4_CONTEXT s4Ctx, string DirID, uint DirSize, uint Flags);

        [DllImport(Sense4Dog32.DLL_PATH, EntryPoint = "S4ChangeDir")]
        private static extern uint S4ChangeDir(ref SENSE4_CONTEXT s4Ctx, string Path);

        [DllImport(Sense4Dog32.DLL_PATH, EntryPoint = "S4EraseDir")]
        private static extern uint S4EraseDir(ref SENSE4_CONTEXT s4Ctx, string DirID);

        [DllImport(Sense4Dog32.DLL_PATH, EntryPoint = "S4VerifyPin")]
        private static extern uint S4VerifyPin(ref SENSE4_CONTEXT s4Ctx, byte[] Pin, uint PinLen, uint PinType);

        [DllImport(Sense4Dog32.DLL_PATH, EntryPoint = "S4ChangePin")]
        private static extern uint S4ChangePin(ref SENSE4_CONTEXT s4Ctx,
                    byte[] OldPin,
                    uint OldPinLen,
                    byte[] NewPin,
                    uint NewPinLen,
                    uint PinType);

        [DllImport(Sense4Dog32.DLL_PATH, EntryPoint = "S4WriteFile")]
        private static extern uint S4WriteFile(ref SENSE4_CONTEXT s4Ctx,
                    string FileID,
                    uint Offset,
                    byte[] Buffer,
                    uint BufferSize,
                    uint FileSize,
                    ref uint BytesWritten,
                    uint Flags,
                    uint FileType);

        [DllImport(Sense4Dog32.DLL_PATH, EntryPoint = "S4Execute")]
        private static extern uint S4Execute(ref SENSE4_CONTEXT s4Ctx,
                    string FileID,
                    byte[] InBuffer,
                    uint InbufferSize,
                    byte[] OutBuffer,
                    uint OutBufferSize,
                    ref uint BytesReturned);

        /// <summary>
        /// GetIndex and GetVersion read values stored in the context at enumeration time, cast from
        /// int.
        /// </summary>
        public override uint GetIndex()
        {
            return (uint)sense4Context.dwIndex;
        }

        public override uint GetVersion()
        {
            return (uint)sense4Context.dwVersion;
        }

        /// <summary>
        /// Copies bID into a fresh 8-byte array so callers cannot alter the stored context; it
        /// reports success in every case.
        /// </summary>
        public override bool GetDeviceID(out byte[] deviceID)
        {
            byte[] bytes = new byte[8];
            sense4Context.bID.CopyTo(bytes, 0);
            deviceID = bytes;
            return true;
        }

        /// <summary>
        /// Protected; Dogs builds one instance for each enumerated context.
        /// </summary>
        protected Sense4Dog32(SENSE4_CONTEXT sense4Context)
        {
            this.sense4Context = sense4Context;
        }

        /// <summary>
        /// Probes with a null buffer and expects S4_INSUFFICIENT_BUFFER along with the size
        /// required; any other status counts as no devices. For example, 184 reported bytes divided
        /// by the 92-byte context gives 2.
        /// </summary>
        public static uint DogsCount()
        {
            uint puiSize = 0;
            uint ret = S4Enum(null, ref puiSize);
            if (S4_INSUFFICIENT_BUFFER != ret)
            {
                return 0;
            }
            return (uint)(puiSize / Marshal.SizeOf(typeof(SENSE4_CONTEXT)));
        }

        /// <summary>
        /// If either S4Enum step fails, the result is an empty array rather than null.
        /// </summary>
        public static Sense4Dog32[] Dogs()
        {
            uint puiSize = 0;
            uint ret = S4Enum(null, ref puiSize);
            if (S4_INSUFFICIENT_BUFFER != ret)
            {
                return new Sense4Dog32[0];
            }

            // The array length comes from the size the probe reported; for example, 276 bytes
            // makes 3 contexts.
            SENSE4_CONTEXT[] list = new SENSE4_CONTEXT[puiSize / Marshal.SizeOf(typeof(SENSE4_CONTEXT))];

            ret = S4Enum(list, ref puiSize);
            if (ret != Sense4Dog.S4_SUCCESS)
            {
                return new Sense4Dog32[0];
            }

            List<Sense4Dog32> dogList = new List<Sense4Dog32>();

            foreach(SENSE4_CONTEXT sense4Context in list)
            {
                dogList.Add(new Sense4Dog32(sense4Context));
            }

            return dogList.ToArray();
        }

        /// <summary>
        /// Opens the device this instance's context describes; the context is passed by reference
        /// so the native side can update it.
        /// </summary>
        public override uint Open()
        {
            return S4Open(ref sense4Context);
        }

        /// <summary>
        /// The size field is set to 8, the marshaled size of S4OPENINFO's two uints. shareMode true
        /// requests S4_SHARE_MODE and false requests S4_EXCLUSIZE_MODE.
        /// </summary>
        public override uint OpenEx(bool shareMode)
        {
            S4OPENINFO s4OpenInfo = new S4OPENINFO();
            s4OpenInfo.dwS4OpenInfoSize = sizeof(uint) * 2;
            s4OpenInfo.dwShareMode = shareMode ? Sense4Dog.S4_SHARE_MODE : Sense4Dog.S4_EXCLUSIZE_MODE;

            return S4OpenEx(ref sense4Context, ref s4OpenInfo);
        }

        public override uint Close()
        {
            return S4Close(ref sense4Context);
        }

        /// <summary>
        /// Every Control-based helper in the base class reaches the device through this forwarder.
        /// </summary>
        public override uint Control(uint ctlCode, byte[] inBuff, uint inBuffLen, byte[] outBuff, uint outBuffLen, ref uint BytesReturned)
        {
            return S4Control(ref sense4Context, ctlCode, inBuff, inBuffLen, outBuff, outBuffLen, ref BytesReturned);
        }

        public override uint CreateDir(string DirID, uint DirSize, uint Flags)
        {
            return S4CreateDir(ref sense4Context, DirID, DirSize, Flags);
        }

        public override uint ChangeDir(string Path)
        {
            return S4ChangeDir(ref sense4Context, Path);
        }

        public override uint EraseDir(string DirID)
        {
            return S4EraseDir(ref sense4Context, DirID);
        }

        public override uint VerifyPin(byte[] Pin, uint PinLen, uint PinType)
        {
            return S4VerifyPin(ref sense4Context, Pin, PinLen, PinType);
        }

        public override uint ChangePin(byte[] OldPin, uint OldPinLen, byte[] NewPin, uint NewPinLen, uint PinType)
        {
            return S4ChangePin(ref sense4Context, OldPin, OldPinLen, NewPin, NewPinLen, PinType);
        }

        public override uint WriteFile(string FileID, uint Offset, byte[] Buffer, uint BufferSize, uint FileSize, ref uint BytesWritten, uint Flags, uint FileType)
        {
            return S4WriteFile(ref sense4Context, FileID, Offset, Buffer, BufferSize, FileSize, ref BytesWritten, Flags, FileType);
        }

        public override uint Execute(string FileID, byte[] InBuffer, uint InbufferSize, byte[] OutBuffer, uint OutBufferSize, ref uint BytesReturned)
        {
            return S4Execute(ref sense4Context, FileID, InBuffer, InbufferSize, OutBuffer, OutBufferSize, ref BytesReturned);
        }
    }
}
