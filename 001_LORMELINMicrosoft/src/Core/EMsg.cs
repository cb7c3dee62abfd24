namespace LORMELIN.Microsoft.Core
{
    /// <summary>
    /// 会话响应
    /// </summary>
    public enum EMsg
    {
        /// <summary>
        /// 开始
        /// </summary>
        _Begin = IDRange.Begin,

        /// <summary>
        /// 结束
        /// </summary>
        _End = IDRange.End,
    }
}
