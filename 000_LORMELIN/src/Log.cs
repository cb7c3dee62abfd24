// LORMELIN 基础库: 仅包含 LORMELIN.Microsoft 与 LORMELIN.PluginDog 调用的成员
using System;

namespace LORMELIN
{
    /// <summary>
    /// 日志: 每条日志输出一行到标准错误
    /// </summary>
    public static class Log
    {
        #region 异常

        /// <summary>
        /// 输出异常
        /// </summary>
        /// <param name="exception">异常</param>
        public static void Exception(Exception exception) => Exception(exception, "");

        /// <summary>
        /// 输出异常
        /// </summary>
        /// <param name="exception">异常</param>
        /// <param name="message">附加信息</param>
        public static void Exception(Exception exception, string message) => Write("Exception", message + exception?.GetType().FullName + ": " + exception?.Message);

        /// <summary>
        /// 输出异常信息
        /// </summary>
        /// <param name="message">异常信息</param>
        public static void Exception(string message) => Write("Exception", message);

        #endregion

        #region 格式化输出

        /// <summary>
        /// 输出错误
        /// </summary>
        /// <param name="format">格式</param>
        /// <param name="args">参数</param>
        public static void ErrorFormat(string format, params object[] args) => Write("Error", string.Format(format, args));

        /// <summary>
        /// 输出调试信息
        /// </summary>
        /// <param name="format">格式</param>
        /// <param name="args">参数</param>
        public static void DebugFormat(string format, params object[] args) => Write("Debug", string.Format(format, args));

        #endregion

        /// <summary>
        /// 输出一行: 多行文本合并为一行
        /// </summary>
        /// <param name="level">级别</param>
        /// <param name="message">信息</param>
        private static void Write(string level, string message) => Console.Error.WriteLine("[{0}] {1}", level, message.Replace(Environment.NewLine, " ").Replace('\n', ' '));
    }
}
