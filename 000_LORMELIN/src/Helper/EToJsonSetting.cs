using System;

namespace LORMELIN.Helper
{
    /// <summary>
    /// 转Json设置
    /// </summary>
    [Flags]
    public enum EToJsonSetting
    {
        /// <summary>
        /// 自动类型识别
        /// </summary>
        自动类型识别 = 1 << 0,

        /// <summary>
        /// 格式化
        /// </summary>
        格式化 = 1 << 1,

        /// <summary>
        /// 使用缩进
        /// </summary>
        使用缩进 = 1 << 2,

        /// <summary>
        /// 名称首字母大写
        /// </summary>
        UpperFirstChar = 1 << 3,

        /// <summary>
        /// 大小写转换
        /// </summary>
        UpperLowerChange = 1 << 4,

        /// <summary>
        /// 创建LitJson数据
        /// </summary>
        CreateLitJsonData = 1 << 5,
    }
}
