using System.IO;

namespace RenderClient
{
    /// <summary>
    /// Stand-in for the client class of the cloud object-storage SDK whose other files the project
    /// carries (Sign, SHA1, Extension, HttpMethod, FolderPattern). The storage service can't be had
    /// here: SliceUploadFile copies the file, slice by slice, into a local folder that stands for
    /// the bucket (CosCloud\&lt;bucket&gt; under the program folder).
    /// </summary>
    public class CosCloud
    {
        /// <summary>
        /// 分片上传文件
        /// </summary>
        public string SliceUploadFile(string bucketName, string remotePath, string localPath, int sliceSize = 512 * 1024)
        {
            string target = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "CosCloud", bucketName, remotePath.TrimStart('/'));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            byte[] slice = new byte[sliceSize];
            using (FileStream input = File.OpenRead(localPath))
            using (FileStream output = File.Create(target))
            {
                int read;
                while ((read = input.Read(slice, 0, slice.Length)) > 0)
                {
                    output.Write(slice, 0, read);
                }
            }
            return "{\"code\":0,\"message\":\"SUCCESS\"}";
        }
    }
}
