namespace LORMELIN.Microsoft.XSystem.Management
{
    /// <summary>
    /// 管理对象: WMI类名
    /// </summary>
    public enum EManagementObject
    {
        /// <summary>
        /// 物理媒体
        /// </summary>
        Win32_PhysicalMedia,

        /// <summary>
        /// 硬盘驱动器
        /// </summary>
        Win32_DiskDrive,

        /// <summary>
        /// 处理器
        /// </summary>
        Win32_Processor,

        /// <summary>
        /// BIOS
        /// </summary>
        Win32_BIOS,
    }
}
