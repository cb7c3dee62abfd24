using System;
using System.IO;
using System.Text;

namespace LORMELIN.Helper
{
    /// <summary>
    /// 字符串编码类型
    /// </summary>
    public enum EStringType
    {
        /// <summary>
        /// 默认: UTF-8
        /// </summary>
        Default,
    }

    /// <summary>
    /// 字符串帮助类
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// 随机字符串
        /// </summary>
        /// <returns>32位随机字符串</returns>
        public static string RandomString() => Guid.NewGuid().ToString("N");

        /// <summary>
        /// 获取字符串字节
        /// </summary>
        /// <param name="text">字符串</param>
        /// <param name="stringType">编码类型</param>
        /// <returns>字节数组</returns>
        public static byte[] GetBytes(string text, EStringType stringType) => Encoding.UTF8.GetBytes(text);

        /// <summary>
        /// 默认时间格式: yyyy-MM-dd HH:mm:ss
        /// </summary>
        /// <param name="dateTime">时间</param>
        /// <returns>时间文本</returns>
        public static string ToDefaultFormat(this DateTime dateTime) => dateTime.ToString("yyyy-MM-dd HH:mm:ss");
    }

    /// <summary>
    /// 文件帮助类
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// 读取文件字节
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>文件字节</returns>
        public static byte[] InputFileBytes(string path) => File.ReadAllBytes(path);
    }
}
