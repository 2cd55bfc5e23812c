using System;
using System.Collections.Generic;
using System.Data;
using model.APi;

namespace RenderClient.Module
{
    /// <summary>
    /// The local record of a result download in parts, one row of the downfile table per job_id.
    /// lenFile is the number of parts the server made and curentline (column currentfile) the
    /// last part saved. start holds 0 paused, 1 downloading or 2 done. Errors are dropped, like
    /// the other models.
    /// </summary>
    public class ResultFileM : BaseModel
    {
        public string job_id { get; set; }

        /// <summary>
        /// 下载文件名
        /// </summary>
        public string filename { get; set; }

        /// <summary>
        /// The local file the parts are joined into (.tmp).
        /// </summary>
        public string dpath { get; set; }

        /// <summary>
        /// 下载开始时间
        /// </summary>
        public string begin { get; set; }

        /// <summary>
        /// 下载结束时间
        /// </summary>
        public string end { get; set; }

        /// <summary>
        /// 分块数量
        /// </summary>
        public string lenFile { get; set; }

        /// <summary>
        /// 已下载的最后一块
        /// </summary>
        public string curentline { get; set; }

        private string _start;
        /// <summary>
        /// The codes -1, 0, 1 and 2 are shown as 未下载, 暂停, 下载中 and 完成, the labels the
        /// result list compares; the stored code is kept. Any other value passes through.
        /// </summary>
        public string start
        {
            get
            {
                if ("-1".Equals(_start))
                {
                    return "未下载";
                }
                if ("0".Equals(_start))
                {
                    return "暂停";
                }
                if ("1".Equals(_start))
                {
                    return "下载中";
                }
                if ("2".Equals(_start))
                {
                    return "完成";
                }
                return _start;
            }
            set { _start = value; }
        }

        /// <summary>
        /// The colour of the row, taken from its state.
        /// </summary>
        public string startBackground
        {
            get
            {
                string label = start;
                if ("完成".Equals(label))
                {
                    return constValue.start2;
                }
                if ("下载中".Equals(label))
                {
                    return constValue.start1;
                }
                if ("暂停".Equals(label) || "未下载".Equals(label))
                {
                    return constValue.startF1;
                }
                return "";
            }
        }

        /// <summary>
        /// Stores the part count once the server has split the result, with the file name and
        /// local path, and marks the row downloading. A job without a row gets one.
        /// </summary>
        public void DownloadTask(ResultFileM rf)
        {
            try
            {
                int count = SelectJob(rf.job_id).Rows.Count;
                ClearParameters();
                AddParameter("@job_id", rf.job_id);
                AddParameter("@filename", rf.filename);
                AddParameter("@dpath", rf.dpath);
                AddParameter("@lenFile", rf.lenFile);
                AddParameter("@start", "1");
                if (count == 0)
                {
                    AddParameter("@begin", rf.begin);
                    ExecuteNonQuery("INSERT INTO downfile(job_id,filename,dpath,begin,start,lenFile) VALUES (@job_id,@filename,@dpath,@begin,@start,@lenFile)");
                }
                else
                {
                    ExecuteNonQuery("UPDATE downfile SET filename = @filename,dpath = @dpath,lenFile = @lenFile,start = @start WHERE job_id = @job_id");
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// The row of the job, with the columns currentfile and lenFile that a resumed download
        /// starts from. A job has one row, so job_id finds it; begin is the one the download
        /// thread carries, which the list does not always fill, and is not needed.
        /// </summary>
        public DataTable SelectDownloadTask(string job_id, string begin)
        {
            DataTable dt = new DataTable();
            try
            {
                dt = SelectJob(job_id);
            }
            catch (Exception)
            { }
            return dt;
        }

        /// <summary>
        /// Stores curentline as the last part saved, with the state.
        /// </summary>
        public void CurrentTask(ResultFileM rf, string start)
        {
            try
            {
                ClearParameters();
                AddParameter("@job_id", rf.job_id);
                AddParameter("@currentfile", rf.curentline);
                AddParameter("@start", start);
                ExecuteNonQuery("UPDATE downfile SET currentfile = @currentfile,start = @start WHERE job_id = @job_id");
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// 更新状态, such as "0" after a failure.
        /// </summary>
        public void UpdateStart(ResultFileM rf, string start)
        {
            SetStart(rf.job_id, start);
        }

        /// <summary>
        /// 暂停下载
        /// </summary>
        public void DownloadTaskStop(ResultFileM rf)
        {
            SetStart(rf.job_id, "0");
        }

        /// <summary>
        /// Marks the download done, with the end time.
        /// </summary>
        public void DownEnd(ResultFileM rf)
        {
            try
            {
                ClearParameters();
                AddParameter("@job_id", rf.job_id);
                AddParameter("@start", "2");
                AddParameter("@end", DateTime.Now.ToString());
                ExecuteNonQuery("UPDATE downfile SET start = @start,end = @end WHERE job_id = @job_id");
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Sets the state of a job of the list as its download starts. A job downloaded for the
        /// first time gets its row here, with the job name and the start time as begin.
        /// </summary>
        public void DedLineRMUpdateStart(DedLineRM dm, string start)
        {
            try
            {
                if (SelectJob(dm.job_id).Rows.Count == 0)
                {
                    ClearParameters();
                    AddParameter("@job_id", dm.job_id);
                    AddParameter("@filename", dm.jobName);
                    AddParameter("@begin", DateTime.Now.ToString());
                    AddParameter("@start", start);
                    ExecuteNonQuery("INSERT INTO downfile(job_id,filename,begin,start) VALUES (@job_id,@filename,@begin,@start)");
                }
                else
                {
                    SetStart(dm.job_id, start);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Every record, with start as its label; an empty list on error.
        /// </summary>
        public List<ResultFileM> SelectAll()
        {
            List<ResultFileM> list = new List<ResultFileM>();
            try
            {
                ClearParameters();
                list = ConvertTo<ResultFileM>(ExecuteQuery("Select *,currentfile AS curentline from downfile"));
            }
            catch (Exception)
            { }
            return list;
        }

        private DataTable SelectJob(string job_id)
        {
            ClearParameters();
            AddParameter("@job_id", job_id);
            return ExecuteQuery("Select * from downfile where job_id = @job_id");
        }

        internal void SetStart(string job_id, string start)
        {
            try
            {
                ClearParameters();
                AddParameter("@job_id", job_id);
                AddParameter("@start", start);
                ExecuteNonQuery("UPDATE downfile SET start = @start WHERE job_id = @job_id");
            }
            catch (Exception)
            { }
        }
    }
}
