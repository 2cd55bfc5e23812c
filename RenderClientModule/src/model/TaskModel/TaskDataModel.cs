namespace model.TaskModel
{
    /// <summary>
    /// One render job of the qtask/list reply, read with Newtonsoft. Every member is a string, so
    /// numbers in the reply (cost, create_time, progress) arrive as their text.
    /// </summary>
    public class TaskDataModel
    {
        /// <summary>
        /// 任务id
        /// </summary>
        public string uid { get; set; }

        public string taskname { get; set; }

        /// <summary>
        /// 实际费用
        /// </summary>
        public string cost { get; set; }

        /// <summary>
        /// A state name such as QTASK_STATUS_COMPLETED.
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// The state as the server words it for display.
        /// </summary>
        public string statusDisplay { get; set; }

        /// <summary>
        /// Unix seconds as text.
        /// </summary>
        public string create_time { get; set; }

        /// <summary>
        /// "1" marks a job of the history, which may only be viewed.
        /// </summary>
        public string is_old { get; set; }

        /// <summary>
        /// 预览图地址
        /// </summary>
        public string thumb_url { get; set; }

        /// <summary>
        /// 渲染进度
        /// </summary>
        public string progress { get; set; }

        /// <summary>
        /// The job id of the render farm, used for qtask/errorInfo.
        /// </summary>
        public string r_jobid { get; set; }
    }
}
