using System;
using System.Runtime.InteropServices;

namespace LORMELIN.Microsoft.WindowsAPI
{
    /// <summary>
    /// shell32.dll
    /// </summary>
    public static class Shell32
    {
        /// <summary>
        /// shell32.dll
        /// </summary>
        public const string DllName = "shell32.dll";
        /// <summary>
        /// 通知发生系统更改
        /// </summary>
        /// <param name="wEventId">事件ID</param>
        /// <param name="uFlags">标志</param>
        /// <param name="dwItem1">项1</param>
        /// <param name="dwItem2">项2</param>
        [DllImport(DllName)]
        public static extern void SHChangeNotify(EHChangeNotifyEventID wEventId, EHChangeNotifyFlags uFlags, IntPtr dwItem1, IntPtr dwItem2);
    }

    /// <summary>
    /// 系统通知事件ID
    /// </summary>
    [Flags]
    public enum EHChangeNotifyEventID
    {
        ///<summary>The specified item was created</summary>
        SHCNE_CREATE = 0x00000002,

        ///<summary>The specified item was deleted</summary>
        SHCNE_DELETE = 0x00000004,

        ///<summary>A folder has been created</summary>
        SHCNE_MKDIR = 0x00000008,

        ///<summary>A folder has been removed</summary>
        SHCNE_RMDIR = 0x00000010,

        ///<summary>Media was inserted in a drive</summary>
        SHCNE_MEDIAINSERTED = 0x00000020,

        ///<summary>Media was removed from a drive</summary>
        SHCNE_MEDIAREMOVED = 0x00000040,

        ///<summary>A drive has been removed</summary>
        SHCNE_DRIVEREMOVED = 0x00000080,

        ///<summary>A drive has been added</summary>
        SHCNE_DRIVEADD = 0x00000100,

        ///<summary>A folder is shared on the network</summary>
        SHCNE_NETSHARE = 0x00000200,

        ///<summary>A folder is no longer shared on the network</summary>
        SHCNE_NETUNSHARE = 0x00000400,

        ///<summary>The attributes have changed</summary>
        SHCNE_ATTRIBUTES = 0x00000800,

        ///<summary>The contents have changed</summary>
        SHCNE_UPDATEDIR = 0x00001000,

        ///<summary>An image has changed</summary>
        SHCNE_UPDATEIMAGE = 0x00008000,

        ///<summary>The item was renamed</summary>
        SHCNE_RENAMEITEM = 0x00000001,

        ///<summary>A folder has been renamed</summary>
        SHCNE_RENAMEFOLDER = 0x00020000,

        ///<summary>The amount of free space on the drive has changed.</summary>
        SHCNE_FREESPACE = 0x00040000,

        ///<summary>The computer has disconnected from a server.</summary>
        SHCNE_SERVERDISCONNECT = 0x00004000,

        ///<summary>Reserved.</summary>
        SHCNE_EXTENDED_EVENT = 0x04000000,

        ///<summary>The file type association has changed.</summary>
        SHCNE_ASSOCCHANGED = 0x08000000,

        ///<summary>All events.</summary>
        SHCNE_ALLEVENTS = 0x7FFFFFFF,

        ///<summary>Drive added through the Add New Hardware wizard</summary>
        SHCNE_DRIVEADDGUI = 0x00010000,
    }

    /// <summary>
    /// 系统通知事件ID标志
    /// </summary>
    [Flags]
    public enum EHChangeNotifyFlags
    {
        ///<summary>
        ///<para>The dwItem1 and dwItem2 parameters are DWORD values.</para>
        ///</summary>
        SHCNF_DWORD = 0x0003,

        ///<summary>
        ///<para>dwItem1 and dwItem2 contain the addresses of ITEMIDLIST structures that represent the item(s) affected by the change.</para>
        ///<para>Each ITEMIDLIST must be relative to the desktop folder.</para>
        ///</summary>
        SHCNF_IDLIST = 0x0000,

        ///<summary>
        ///<para>dwItem1 contains the address of a buffer containing the ASCII path of the item(s) affected by the change.</para>
        ///<para>If SHCNF_FLUSH or SHCNF_FLUSHNOWAIT is also set, dwItem2 can contain an ASCII path and the events will be
        ///flushed up through the specified item. Otherwise this value is ignored.</para>
        ///<para>If SHCNF_NOTIFYRECURSIVE is set, the notification is sent to all subfolders.</para>
        ///</summary>
        SHCNF_PATHA = 0x0001,

        ///<summary>
        ///<para>Same as SHCNF_PATHA except dwItem1 and dwItem2 are the addresses of UNICODE strings.</para>
        ///</summary>
        SHCNF_PATHW = 0x0005,

        ///<summary>
        ///<para>dwItem1 contains the address of a buffer containing the ASCII name of a printer affected by the change.</para>
        ///<para>If SHCNF_FLUSH or SHCNF_FLUSHNOWAIT is also set, dwItem2 can contain an ASCII name of a printer and the events
        ///will be flushed up through the specified item. Otherwise this value is ignored.</para>
        ///<para>If SHCNF_NOTIFYRECURSIVE is set, the notification is sent to all subfolders.</para>
        ///</summary>
        SHCNF_PRINTERA = 0x0002,

        ///<summary>
        ///<para>Same as SHCNF_PRINTERA except dwItem1 and dwItem2 are the addresses of UNICODE strings.</para>
        ///</summary>
        SHCNF_PRINTERW = 0x0006,

        /// <summary>
        ///<para>Flush all events from the queues and end SHChangeNotify before returning</para>
        ///<para>This flag must be set with either SHCNF_PATH or SHCNF_PRINTER and can be paired with either of these flags.</para>
        ///<para>All pairings are valid, including SHCNF_PATHA with SHCNF_PRINTERW, and vice versa.</para>
        ///<para>The specified path or printer will be flushed and all child events placed into the queues.</para>
        ///</summary>
        SHCNF_FLUSH = 0x1000,

        ///<summary>
        ///<para>Same as SHCNF_FLUSH except it flushes all events and does not wait for the event queues to be emptied.</para>
        ///<para>You will usually get duplicate events with this call. Setting this flag will post a message to the calling 
        ///thread and process the queue when the thread's message loop goes idle. Do not set or clear SHCNF_NOTIFYRECURSIVE
        ///with this flag, or the results are undefined.</para>
        ///</summary>
        SHCNF_FLUSHNOWAIT = 0x2000,
    }
}
