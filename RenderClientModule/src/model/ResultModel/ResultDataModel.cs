namespace model.ResultModel
{
    /// <summary>
    /// A finished render job that can be downloaded. Context.FilterTaskToResult builds it from a
    /// TaskDataModel, and the download keeps its progress here.
    /// </summary>
    public class ResultDataModel
    {
        public string job_id { get; set; }

        public string jobName { get; set; }

        /// <summary>
        /// 结果文件名
        /// </summary>
        public string fileName { get; set; }

        /// <summary>
        /// The full local path; its folder is where the file is saved.
        /// </summary>
        public string localpath { get; set; }

        public string loadUrl { get; set; }

        /// <summary>
        /// 下载开始时间
        /// </summary>
        public string begin { get; set; }

        /// <summary>
        /// 下载结束时间
        /// </summary>
        public string end { get; set; }

        /// <summary>
        /// Bytes downloaded, as text.
        /// </summary>
        public string curentline { get; set; }

        /// <summary>
        /// Total bytes, as text.
        /// </summary>
        public string totalLength { get; set; }

        /// <summary>
        /// 下载进度, such as "50%"
        /// </summary>
        public string progress { get; set; }

        /// <summary>
        /// The state code: -1 not downloaded, 0 paused, 1 downloading, 2 done.
        /// </summary>
        public string statusValue { get; set; }

        /// <summary>
        /// The state label of statusValue, such as 下载中.
        /// </summary>
        public string status { get; set; }

        public string startBackground { get; set; }

        public string money { get; set; }

        public string start_time { get; set; }

        /// <summary>
        /// "1" marks a job of the history, which may only be viewed.
        /// </summary>
        public string is_old { get; set; }
    }
}
