using RenderClient.Module;
using System.Collections.ObjectModel;

namespace RenderClient
{
    /// <summary>
    /// 文件上传业务
    /// </summary>
    public class FileUploadBu
    {
        /// <summary>
        /// 加载当前存储节点的上传列表
        /// </summary>
        public void LoadInit(FileUploadM fum)
        {
            fum.FileUpload = new ObservableCollection<UploadM>(new UploadM().Select(ComMethods.ZoneTagState));
        }

        /// <summary>
        /// 重新加载上传列表
        /// </summary>
        public FileUploadM ReLoadInit()
        {
            FileUploadM fum = new FileUploadM();
            LoadInit(fum);
            return fum;
        }

        /// <summary>
        /// 开始分片上传. The thread is named and registered as saveName + fxbegin, the name the
        /// upload page looks it up by.
        /// </summary>
        public void FileSplitUpload(Ef ef)
        {
            constValue.tpm.ThreadList.Add(new ThreadCurrent(ef.saveName + ef.fxbegin, ef, constValue.tpm.ThreadList));
        }
    }
}
