using System;
using System.Windows.Controls;

namespace RenderClient.Control
{
    /// <summary>
    /// 可见文本框输入的过滤器
    /// </summary>
    [Flags]
    public enum TextBoxFilterOptions
    {
        /// <summary>
        /// 无输入
        /// </summary>
        None      = 0,
        
        /// <summary>
        /// 数字
        /// </summary>
        Numeric   = 1 << 0, // 0001
        
        /// <summary>
        /// 字符
        /// </summary>
        Character = 1 << 1, // 0010
        
        /// <summary>
        /// 小数点
        /// </summary>
        Dot       = 1 << 2, // 0100
        
        /// <summary>
        /// 其他数字
        /// </summary>
        Other     = 1 << 3  // 1000
    }
}
