using System;
using RenderClient.Module;

namespace model.ResultModel
{
    /// <summary>
    /// Keeps the state of a single-stream result download in the downfile table, one row per
    /// job_id: filename = fileName, dpath = localpath, start = statusValue, lenFile = totalLength
    /// and currentfile = curentline (bytes). Errors are dropped, like the other models.
    /// </summary>
    public class ResultDataLocalDBModel : BaseModel
    {
        /// <summary>
        /// Adds the record of a new download.
        /// </summary>
        public void InsertResult(ResultDataModel data)
        {
            try
            {
                ClearParameters();
                AddParameter("@job_id", data.job_id);
                AddParameter("@filename", data.fileName);
                AddParameter("@dpath", data.localpath);
                AddParameter("@begin", data.begin);
                AddParameter("@start", data.statusValue);
                AddParameter("@lenFile", data.totalLength);
                AddParameter("@currentfile", data.curentline);
                ExecuteNonQuery("INSERT INTO downfile(job_id,filename,dpath,begin,start,lenFile,currentfile) VALUES (@job_id,@filename,@dpath,@begin,@start,@lenFile,@currentfile)");
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// 更新状态, such as "0" after a failed download.
        /// </summary>
        public void UpdateStatus(ResultDataModel data, string status)
        {
            new ResultFileM().SetStart(data.job_id, status);
        }

        /// <summary>
        /// Stores the state and progress held in memory.
        /// </summary>
        public void UpdateDownloadFileData(ResultDataModel data)
        {
            try
            {
                ClearParameters();
                AddParameter("@job_id", data.job_id);
                AddParameter("@start", data.statusValue);
                AddParameter("@lenFile", data.totalLength);
                AddParameter("@currentfile", data.curentline);
                AddParameter("@end", data.end);
                ExecuteNonQuery("UPDATE downfile SET start = @start,lenFile = @lenFile,currentfile = @currentfile,end = @end WHERE job_id = @job_id");
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Stores the byte counts and the state when the transfer has ended, with the end time.
        /// The state is whatever statusValue holds: "2" only when all bytes arrived.
        /// </summary>
        public void DownEnd(ResultDataModel data, string totalLength, string downloadLength)
        {
            data.totalLength = totalLength;
            data.curentline = downloadLength;
            data.end = DateTime.Now.ToString();
            UpdateDownloadFileData(data);
        }
    }
}
