namespace LORMELIN.Microsoft.XSystem.Management
{
    /// <summary>
    /// 媒体类型
    /// </summary>
    public enum EMediaType
    {
        /// <summary>
        /// 全部
        /// </summary>
        All,

        /// <summary>
        /// 未知
        /// </summary>
        Unknow,

        /// <summary>
        /// 固定硬盘
        /// </summary>
        FixedHardDiskMedia,

        /// <summary>
        /// 外部硬盘
        /// </summary>
        ExternalHardDiskMedia,

        /// <summary>
        /// 可移动媒体
        /// </summary>
        RemovableMedia,
    }
}
