namespace LORMELIN.Microsoft.Core
{
    /// <summary>
    /// 事件响应 IDRange 范围类
    /// </summary>
    public static class IDRange
    {
        /// <summary>
        /// 开始
        /// </summary>
        public const int Begin = 24576;

        /// <summary>
        /// 结束
        /// </summary>
        public const int End = 28671;
    }
}
