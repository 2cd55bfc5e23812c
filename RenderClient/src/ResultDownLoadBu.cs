using model.APi;
using RenderClient.Module;
using System.Data;

namespace RenderClient
{
    /// <summary>
    /// 渲染结果下载业务
    /// </summary>
    public class ResultDownLoadBu
    {
        private ComMethods cm = new ComMethods();

        /// <summary>
        /// 查询任务的本地下载记录
        /// </summary>
        public DataTable SelectFile(DedLineRM dm)
        {
            return new ResultFileM().SelectDownloadTask(dm.job_id, dm.begin);
        }

        /// <summary>
        /// 获取结果文件的下载地址
        /// </summary>
        public ResultFileUrl GetResultFileUrl(string userId, string jobId)
        {
            return cm.ScriptDeserialize<ResultFileUrl>(new Billing().GetResultFileURL(userId, jobId, UserMcs.token));
        }

        /// <summary>
        /// 开始下载, registered in the download pool under the job id. A paused download resumes
        /// its own thread; a thread that has ended is dropped from the pool and a new one starts.
        /// </summary>
        public void FileDownUpload(EFDown efd, DedLineRM dm)
        {
            DownThreadCurrent dtc = constValue.downPool.ResumeThread(dm.job_id);
            if (dtc != null && dtc.CurrentThread.IsAlive)
            {
                return;
            }
            constValue.downPool.DeleteThread(dm.job_id);
            dtc = new DownThreadCurrent(dm.job_id, efd);
            constValue.downPool.ThreadList.Add(dtc);
            dtc.StartThread(efd);
        }

        /// <summary>
        /// 删除任务的本地下载记录
        /// </summary>
        public void DeleteOldDownload(DedLineRM dm)
        {
            ResultFileM rfm = new ResultFileM();
            rfm.AddParameter("@job_id", dm.job_id);
            rfm.ExecuteNonQuery("DELETE FROM downfile WHERE job_id = @job_id");
        }

        /// <summary>
        /// 删除服务器上的任务
        /// </summary>
        public string PostDropRendJob(string jobId, string userId, string token)
        {
            return new Billing().DeleteTaskbyFileID(jobId, userId, token);
        }
    }
}
