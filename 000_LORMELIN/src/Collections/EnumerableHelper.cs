using System;
using System.Collections.Generic;
using System.Linq;

namespace LORMELIN.Collections
{
    /// <summary>
    /// 可枚举集合帮助类
    /// </summary>
    public static class EnumerableHelper
    {
        /// <summary>
        /// 直接以分隔符连接各元素的字符串
        /// </summary>
        /// <typeparam name="T">元素类型</typeparam>
        /// <param name="source">集合</param>
        /// <param name="separator">分隔符</param>
        /// <returns>连接后的字符串</returns>
        public static string ToStringDirect<T>(this IEnumerable<T> source, string separator) => string.Join(separator, source);

        /// <summary>
        /// 转换各元素为列表
        /// </summary>
        /// <typeparam name="T">元素类型</typeparam>
        /// <typeparam name="TResult">结果类型</typeparam>
        /// <param name="source">集合</param>
        /// <param name="func">转换函数</param>
        /// <returns>结果列表</returns>
        public static List<TResult> ToList<T, TResult>(this IEnumerable<T> source, Func<T, TResult> func) => source.Select(func).ToList();
    }
}
