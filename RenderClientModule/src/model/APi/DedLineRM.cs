namespace model.APi
{
    /// <summary>
    /// One finished render job in the result download list. ComMethods.DedlineTaskConvert fills
    /// it by property name from the server's job text, so every member is a settable string.
    /// </summary>
    public class DedLineRM
    {
        public string job_id { get; set; }

        public string jobName { get; set; }

        public string fileName { get; set; }

        /// <summary>
        /// 下载开始时间
        /// </summary>
        public string begin { get; set; }

        /// <summary>
        /// 下载结束时间
        /// </summary>
        public string end { get; set; }

        /// <summary>
        /// The state label shown in the list, such as 未下载 or 下载中.
        /// </summary>
        public string start { get; set; }

        public string startBackground { get; set; }

        /// <summary>
        /// 下载进度, such as "50%"
        /// </summary>
        public string curentline { get; set; }

        public string money { get; set; }

        public string loadUrl { get; set; }

        public string start_time { get; set; }

        /// <summary>
        /// "1" marks a job of the history, which may only be viewed.
        /// </summary>
        public string is_old { get; set; }
    }
}
