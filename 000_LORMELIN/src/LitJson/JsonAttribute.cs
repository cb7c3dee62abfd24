using System;

namespace LORMELIN.LitJson
{
    /// <summary>
    /// Json规则
    /// </summary>
    public enum ERule
    {
        /// <summary>
        /// 引用
        /// </summary>
        Reference,
    }

    /// <summary>
    /// Json成员特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class JsonAttribute : Attribute
    {
        /// <summary>
        /// 是否导出: 为false时转Json略过该成员
        /// </summary>
        public bool export { get; } = true;

        /// <summary>
        /// 是否以字符串导出
        /// </summary>
        public bool exportString { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public JsonAttribute() { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="export">是否导出</param>
        public JsonAttribute(bool export)
        {
            this.export = export;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name">引用名称</param>
        /// <param name="rule">规则</param>
        public JsonAttribute(string name, ERule rule) { }
    }

    /// <summary>
    /// Json导入特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ImportAttribute : Attribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="import">是否导入</param>
        public ImportAttribute(bool import) { }
    }

    /// <summary>
    /// Json密文对象基类
    /// </summary>
    /// <typeparam name="T">对象类型</typeparam>
    public abstract class JsonCiphertext<T>
    {
    }
}
