namespace RenderClient.Module
{
    /// <summary>
    /// One file of a section of the analysis result.
    /// </summary>
    public class CkJgFkMDetails
    {
        /// <summary>
        /// 文件名
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The checkResult of the file: found or missing.
        /// </summary>
        public string Exist { get; set; }

        /// <summary>
        /// 1 for a missing file, otherwise 0.
        /// </summary>
        public int ExistType { get; set; }

        /// <summary>
        /// The text colour of a missing file.
        /// </summary>
        public string ExistForeground { get; set; }
    }
}
