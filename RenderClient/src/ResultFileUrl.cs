namespace RenderClient
{
    /// <summary>
    /// 渲染结果下载地址, the reply of qtask/download.
    /// </summary>
    public class ResultFileUrl
    {
        /// <summary>
        /// URL-encoded address of the result archive
        /// </summary>
        public string url { get; set; }

        public string name { get; set; }
    }
}
