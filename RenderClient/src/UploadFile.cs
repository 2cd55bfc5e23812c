using System.IO;

namespace RenderClient
{
    /// <summary>
    /// 上传文件的一部分, one file field of a multipart/form-data post.
    /// </summary>
    public class UploadFile
    {
        /// <summary>
        /// 表单字段名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 传给服务器的文件名
        /// </summary>
        public string Filename { get; set; }

        public string ContentType { get; set; }

        public Stream Stream { get; set; }
    }
}
