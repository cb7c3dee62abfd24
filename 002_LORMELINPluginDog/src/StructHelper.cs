/*
 * Converts between marshalable structs and byte arrays by copying through a temporary unmanaged
 * buffer sized by Marshal.SizeOf. The buffer is freed in a finally block whether or not the copy
 * succeeds.
 */
using System;
using System.Runtime.InteropServices;

namespace LORMELIN.PluginDog
{
    /// <summary>
    /// 转换结构体
    /// </summary>
    public class StructHelper
    {
        /// <summary>
        /// 结构体转换为Bytes
        /// </summary>
        /// <param name="structure"></param>
        /// <returns></returns>
        public static byte[] StructToBytes(object structure)
        {
            int size = Marshal.SizeOf(structure);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                // false is passed because the new buffer holds no earlier structure whose fields
                // would need freeing.
                Marshal.StructureToPtr(structure, buffer, false);
                byte[] bytes = new byte[size];
                Marshal.Copy(buffer, bytes, 0, size);
                return bytes;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Bytes转换为结构体
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static object BytesToStruct(byte[] bytes, Type structType)
        {
            int size = Marshal.SizeOf(structType);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                // Exactly size bytes are copied. A shorter array makes Marshal.Copy throw, and
                // bytes past size in a longer array are ignored.
                Marshal.Copy(bytes, 0, buffer, size);
                return Marshal.PtrToStructure(buffer, structType);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Bytes转换为结构体
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static T BytesToStruct<T>(byte[] bytes)
        {
            // Casting the boxed struct back gives the typed value; the type must match what the
            // bytes were produced from.
            return (T)BytesToStruct(bytes, typeof(T));
        }
    }
}
