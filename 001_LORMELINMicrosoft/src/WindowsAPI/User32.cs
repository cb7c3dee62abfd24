using System;

namespace LORMELIN.Microsoft.WindowsAPI
{
    /// <summary>
    /// nShowCmd
    /// <para>该函数用于设置窗口的显示状态</para>
    /// </summary>
    public enum EShowWindowCmd
    {
        /// <summary>
        /// 隐藏窗口,激活下一个顶层窗口
        /// </summary>
        SW_HIDE = 0,

        /// <summary>
        /// 显示前台活动窗口，恢复最小化或最大化后的活动窗口
        /// </summary>
        SW_NORMAL = 1,

        /// <summary>
        /// 激活并显示最小窗口
        /// </summary>
        SW_SHOWMINIMIZED = 2,

        /// <summary>
        /// 激活并最大化指定的窗口
        /// </summary>
        SW_MAXIMIZE = 3,

        /// <summary>
        /// 激活并最大化指定的窗口
        /// </summary>
        SW_SHOWMAXIMIZED = 3,

        /// <summary>
        /// 以最近的大小和位置显示窗口,不激活窗口
        /// </summary>
        SW_SHOWNOACTIVATE = 4,

        /// <summary>
        /// 显示前台活动窗口，比如恢复最小化或最大化后的活动窗口
        /// </summary>
        SW_SHOW = 5,

        /// <summary>
        /// 最小化指定窗口并激活Z顺序中的下一个顶级窗口
        /// </summary>
        SW_MINIMIZE = 6,

        /// <summary>
        /// 最小化显示前台活动窗口,激活Z轴中的下一个顶部
        /// </summary>
        SW_SHOWMINNOACTIVE = 7,

        /// <summary>
        /// 以当前的大小和位置显示窗口,不激活窗口
        /// </summary>
        SW_SHOWNA = 8,

        /// <summary>
        /// 显示前台活动窗口,比如恢复最小化或最大化后的活动窗口
        /// </summary>
        SW_RESTORE = 9,

        /// <summary>
        /// 根据应用程式发送给ShowWindow()的启动信息来操作窗口
        /// </summary>
        SW_SHOWDEFAULT = 10,

        /// <summary>
        /// 最小化一个窗口,而不考虑线程是否是响应的
        /// </summary>
        SW_FORCEMINIMIZE = 11,
    }

    /// <summary>
    /// EMouseEventFlag 鼠标移动、点击
    /// </summary>
    [Flags]
    public enum EMouseEventFlag : uint
    {
        /// <summary>
        /// 鼠标移动
        /// </summary>
        Move = 0x0001,

        /// <summary>
        /// 鼠标左键按下
        /// </summary>
        LeftDown = 0x0002,

        /// <summary>
        /// 鼠标左键抬起
        /// </summary>
        LeftUp = 0x0004,

        /// <summary>
        /// 鼠标右键按下
        /// </summary>
        RightDown = 0x0008,

        /// <summary>
        /// 鼠标右键抬起
        /// </summary>
        RightUp = 0x0010,

        /// <summary>
        /// 鼠标中键按下
        /// </summary>
        MiddleDown = 0x0020,

        /// <summary>
        /// 鼠标中键抬起
        /// </summary>
        MiddleUp = 0x0040,

        /// <summary>
        /// 鼠标X键按下
        /// </summary>
        XDown = 0x0080,

        /// <summary>
        /// 鼠标X键抬起
        /// </summary>
        XUp = 0x0100,

        /// <summary>
        /// 鼠标轮子滚动
        /// <para>轮子滚动值要配合mouse_data使用</para>
        /// <para>mouse_data滚动轮向上滚动，mouse_data的值就是WHEEL_DELTA，即120</para>
        /// <para>mouse_data滚动轮向下滚动，mouse_data的值就是-WHEEL_DELTA，即-120</para>
        /// </summary>
        Wheel = 0x00000800,

        /// <summary>
        /// 虚拟桌面
        /// </summary>
        VirtualDesk = 0x4000,

        /// <summary>
        /// 鼠标移动到指定坐标
        /// </summary>
        Absolute = 0x8000
    }

    /// <summary>
    /// RECT 结构包含窗口的左上角和右下角的坐标
    /// </summary>
    public struct Rect
    {
        /// <summary>
        /// 指定最左边
        /// </summary>
        public int left;

        /// <summary>
        /// 指定顶部
        /// </summary>
        public int top;

        /// <summary>
        /// 指定右边
        /// </summary>
        public int right;

        /// <summary>
        /// 指定底部
        /// </summary>
        public int bottom;
    }
}
