/*
 * Reads and writes rows of the SQLite file table, each addressed by the name and fxbegin pair.
 * Insert asks Select whether the row exists, then inserts or updates it. UpdateEnd and UpdateStop
 * change its status later, and Delete removes it, all keyed by this instance's fields. The
 * UpdateUploadFileName, UpdateStart and DeleteFileName methods instead take their key from
 * arguments. Every method catches database errors: the bool ones report them as false, and the
 * others return nothing or an empty result.
 */
using System;
using System.Data;

namespace RenderClient.Module
{
    /// <summary>
    /// 模块
    /// </summary>
    public class FileModel : BaseModel
    {
        /// <summary>
        /// These fields are the state the instance methods read. filename and fxbegin together form
        /// the row key, so both must be set before any call.
        /// </summary>
        string filename;
        int splitlen;
        int start;
        int curentline;
        string startime;
        string endtime;
        string md5;
        string _fxbegin;

        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }
        public int Splitlen
        {
            get { return splitlen; }
            set { splitlen = value; }
        }
        public int Start
        {
            get { return start; }
            set { start = value; }
        }
        public int CurrentLine
        {
            get { return curentline; }
            set { curentline = value; }
        }
        public string Startime
        {
            get { return startime; }
            set { startime = value; }
        }
        public string Endtime
        {
            get { return endtime; }
            set { endtime = value; }
        }
        public string Md5
        {
            get { return md5; }
            set { md5 = value; }
        }

        public string fxbegin
        {
            get { return _fxbegin; }
            set { _fxbegin = value; }
        }

        public void Delete()
        {
            // Removes every row matching the pair. A missing row and a failed delete both pass
            // silently.
            try
            {
                ClearParameters();
                AddParameter("@name", filename);
                AddParameter("@fxbegin", fxbegin);

                ExecuteNonQuery("delete  from file where name = @name and fxbegin = @fxbegin");
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// 插入或更新记录表
        /// </summary>
        public void Insert()
        {
            // Example: with Filename "a.mb", fxbegin "t0", Splitlen 10, Start 1 and CurrentLine 4,
            // a first call stores curentline 1, whatever CurrentLine holds. A second call then
            // updates that row to curentline 4, start 1 and splitlen 10, leaving startime and md5
            // unchanged.
            try
            {
                ClearParameters();
                // Select returns 0 both when no row exists and when its query fails, so either
                // case leads to the insert branch.
                int count = Select();

                ClearParameters();
                if (count == 0)
                {
                    AddParameter("@name", filename);
                    AddParameter("@splitlen", Convert.ToString(splitlen));
                    AddParameter("@start", Convert.ToString(start));
                    AddParameter("@curentline", Convert.ToString(1));
                    // startime uses the .NET culture format, while UpdateEnd fills endtime with
                    // SQLite local time as yyyy-MM-dd HH:MM:SS, so the two columns differ in
                    // format.
                    AddParameter("@startime", System.DateTime.Now.ToString());
                    AddParameter("@md5", md5);
                    AddParameter("@fxbegin", fxbegin
                        );
                    ExecuteNonQuery("INSERT INTO file(name,splitlen,start,curentline,startime,md5,fxbegin) VALUES (@name,@splitlen,@start,@curentline,@startime,@md5,@fxbegin)");
                }
                else
                {
                    AddParameter("@name", filename);
                    AddParameter("@curentline", Convert.ToString(curentline));
                    AddParameter("@splitlen", Convert.ToString(splitlen));
                    AddParameter("@start", Convert.ToString(start));
                    AddParameter("@fxbegin", fxbegin);

                    ExecuteNonQuery("UPDATE file SET curentline = @curentline ,start = @start,splitlen=@splitlen WHERE name = @name and fxbegin = @fxbegin");
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// 更新状态及结束时间
        /// </summary>
        public void UpdateEnd()
        {
            // Writes the status and end time in one statement. The time comes from SQLite's clock
            // when the statement runs, not from .NET.
            try
            {
                ClearParameters();
                AddParameter("@name", filename);
                AddParameter("@start", Convert.ToString(start));
                AddParameter("@fxbegin", fxbegin);

                ExecuteNonQuery("UPDATE file SET start = @start ,endtime = datetime('now', 'localtime') WHERE name = @name and fxbegin = @fxbegin");
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        public void UpdateStop()
        {
            // Performs the same status update as UpdateEnd without touching endtime, so the row
            // keeps any end time written earlier.
            try
            {
                ClearParameters();
                AddParameter("@name", filename);
                AddParameter("@start", Convert.ToString(start));
                AddParameter("@fxbegin", fxbegin);

                ExecuteNonQuery("UPDATE file SET start = @start WHERE name = @name and fxbegin = @fxbegin");
            }
            catch (Exception)
            { }
        }

        /// <summary>
        ///  查询
        /// </summary>
        /// <returns>行数</returns>
        public int Select()
        {
            DataTable dt = new DataTable();
            try
            {
                // Clears the parameters itself, so unlike ApplicationM.Select it can be called
                // with other values still bound.
                ClearParameters();
                AddParameter("@name", filename);
                AddParameter("@fxbegin", fxbegin);

                dt = ExecuteQuery("Select * from  file where name =@name and fxbegin = @fxbegin");
            }
            catch (Exception)
            {

            }

            // Gives 0 for no match or for a failed query; above 1 only when the table holds
            // duplicate pairs.
            return dt.Rows.Count;
        }

        /// <summary>
        ///  查询所有列
        /// </summary>
        /// <returns>datatable</returns>
        public DataTable SelectAllCol()
        {
            // Runs the same query as Select but returns the rows themselves instead of counting
            // them.
            DataTable dt = new DataTable();
            try
            {
                ClearParameters();
                AddParameter("@name", filename);
                AddParameter("@fxbegin", fxbegin);

                dt = ExecuteQuery("Select * from  file where name =@name and fxbegin = @fxbegin");
            }
            catch (Exception)
            {

            }

            return dt;
        }

        /// <summary>
        /// 更新上传文件名称表
        /// </summary>
        /// <returns>TRUE OR FALSE</returns>
        public bool UpdateUploadFileName(string uploadfilename, UploadM wm)
        {
            // The key comes from wm, not from this instance's fields. A result of true only means
            // no exception was thrown, so it is also returned when no row matched.
            try
            {
                ClearParameters();
                AddParameter("@uploadfilename", uploadfilename);
                AddParameter("@name", wm.name);
                AddParameter("@fxbegin", wm.fxbegin);

                ExecuteNonQuery("UPDATE file SET uploadfilename = @uploadfilename WHERE name = @name and fxbegin = @fxbegin");
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 更新上传文件名称表
        /// </summary>
        /// <returns>TRUE OR FALSE</returns>
        public bool UpdateUploadFileName(string uploadfilename, string name, string fxbegin)
        {
            // Performs the same update, with the key pair passed as strings.
            try
            {
                ClearParameters();
                AddParameter("@uploadfilename", uploadfilename);
                AddParameter("@name", name);
                AddParameter("@fxbegin", fxbegin);

                ExecuteNonQuery("UPDATE file SET uploadfilename = @uploadfilename WHERE name = @name and fxbegin = @fxbegin");
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        /// <returns>TRUE OR FALSE</returns>
        public bool UpdateStart(string name, string start,string fxbegin)
        {
            // Sets the status for an explicit name and fxbegin, leaving this instance's fields
            // unused; start is stored as given.
            try
            {
                ClearParameters();
                AddParameter("@start", start);
                AddParameter("@name", name);
                AddParameter("@fxbegin", fxbegin);

                ExecuteNonQuery("UPDATE file SET start = @start WHERE name = @name and fxbegin = @fxbegin");
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        ///  查询当前行数
        /// </summary>
        /// <returns>datatable</returns>
        public DataTable SelectCurrent()
        {
            // Only the curentline column is selected, so callers check Rows.Count before reading a
            // value.
            DataTable dt = new DataTable();
            try
            {
                ClearParameters();
                AddParameter("@name", filename);
                AddParameter("@fxbegin", fxbegin);

                dt = ExecuteQuery("Select curentline from  file where name =@name and fxbegin = @fxbegin");
            }
            catch (Exception) { }

            return dt;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <returns>TRUE OR FALSE</returns>
        public bool DeleteFileName(UploadM wm)
        {
            // Performs the same delete as Delete, keyed by wm's name and fxbegin, and reports a
            // failure as false.
            try
            {
                ClearParameters();
                AddParameter("@name", wm.name);
                AddParameter("@fxbegin", wm.fxbegin);

                ExecuteNonQuery("delete from  file  WHERE name = @name and fxbegin = @fxbegin");
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
