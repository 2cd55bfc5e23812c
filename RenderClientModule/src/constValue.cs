namespace RenderClient.Module
{
    /// <summary>
    /// These are hex colour strings. The fields are static and writable, so a change affects every
    /// reader.
    /// </summary>
    public class constValue
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public static string start2 = "#13A3A3";

        /// <summary>
        /// 文件分析不成功 
        /// </summary>
        public static string startF1 = "#a70000";

        /// <summary>
        /// 停用 未选择文件
        /// </summary>
        public static string start1 = "#191E23";
    }
}
