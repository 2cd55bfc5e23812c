/*
 * Records scene-analysis runs in the SQLite scenariosanalysis table, and also a matching row in
 * the file table, taking most inputs from a Hashtable with keys such as fileName, filepath,
 * zippath and outfile. A run row is identified by filename plus the begin time string. Insert and
 * LoadStart look the row up through Select. They then either add a row stamped with the current
 * time and hand that begin back by ref, or update the existing row. UpdateStart later changes only
 * the row's status. Each method binds its values through BaseModel's per-instance parameter
 * dictionary before running its statements.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web.Script.Serialization;
using System.Data;
using System.IO;

namespace RenderClient.Module
{
    /// <summary>
    /// 模块
    /// </summary>
    public class ApplicationM : BaseModel
    {
        /// <summary>
        /// Starts as an empty list, not null, so callers can add or iterate at once. None of the
        /// database methods in this class read or set plugins, the version strings, appTpye or
        /// error.
        /// </summary>
        private List<Hashtable> _plugins = new List<Hashtable>(); //列表模块
        private string _appVersion = ""; //插件版本号
        private string _realAppVersion = ""; //插件真是版本号

        public List<Hashtable> plugins
        {
            get { return _plugins; }
            set { _plugins = value; }
        }

        public string appVersion
        {
            get { return _appVersion; }
            set { _appVersion = value; }
        }

        public string realAppVersion
        {
            get { return _realAppVersion; }
            set { _realAppVersion = value; }
        }

        private int _appTpye = 0; //界面类型：0：场景分析界面，1：生产计划界面
        [NonSerialized]
        private int _error = 0; //运行错误标示，0：正常，1：错误，2：场景解析出错，3：场景解析成功

        public int appTpye
        {
            get { return _appTpye; }
            set { _appTpye = value; }
        }

        public int error
        {
            get { return _error; }
            set { _error = value; }
        }

        /// <summary>
        /// 更新开始运行时间记录表
        /// </summary>
        public void UpdateStart(Hashtable ht, string start, string begin)
        {
            // Changes only the start column of the row matching ht["fileName"] and begin. Nothing
            // is inserted when no row matches, and any database error is swallowed, so the caller
            // cannot tell success from failure.
            try
            {
                // Needed because AddParameter uses Dictionary.Add, which throws on a key such as
                // @filename if an earlier caller left it bound.
                ClearParameters();
                AddParameter("@filename", Convert.ToString(ht["fileName"]));
                AddParameter("@start", start);
                AddParameter("@begin", begin);
                ExecuteNonQuery("UPDATE scenariosanalysis SET start = @start  WHERE filename = @filename and begin=@begin");
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// 插入或更新开始运行时间记录表
        /// </summary>
        public void Insert(string filename, string filepath, string applications, ref string begin)
        {
            // Upsert keyed by filename and begin. An unknown pair adds a row with start "1" and
            // replaces begin with the current time. A known pair overwrites applications and
            // resets start to "1". Unlike most methods here, errors reach the caller.
            try
            {
                ClearParameters();
                // Select matches filename and begin, so only this file's own row leads to the
                // update branch.
                int count = Select(filename, begin).Rows.Count;

                ClearParameters();
                if(count == 0)
                {
                    AddParameter("@filename", filename);
                    AddParameter("@applications", applications);
                    AddParameter("@start", "1");
                    // The new begin is DateTime.Now formatted in the current culture and is
                    // returned through ref. Callers must keep this exact string, because every
                    // later lookup matches begin by equality with it, so a differently formatted
                    // copy of the same moment finds no row.
                    begin = System.DateTime.Now.ToString();
                    AddParameter("@begin", begin);

                    ExecuteNonQuery("INSERT INTO scenariosanalysis(filename,applications,start,begin) VALUES (@filename,@applications,@start,@begin)");
                }
                else
                {
                    AddParameter("@filename", filename);
                    AddParameter("@applications", applications);
                    AddParameter("@start", "1");
                    AddParameter("@begin", begin);

                    ExecuteNonQuery("UPDATE scenariosanalysis SET applications  = @applications ,start = @start  WHERE filename = @filename and begin=@begin");
                  
                }
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// 添加场景解析记录及文件记录
        /// </summary>
        /// <returns>TRUE OR FALSE</returns>
        public bool AddAnalysis(Hashtable ht) //
        {
            // A missing Hashtable key gives "", because Convert.ToString(null) returns an empty
            // string, so absent zonetag or nodetag values are stored as empty text.
            string name = Convert.ToString(ht["fileName"]);
            string suopath = Convert.ToString(ht["outfile"]);
            string path = Convert.ToString(ht["zippath"]);
            string fxfile = Convert.ToString(ht["filepath"]);

            string filepath = Convert.ToString(ht["filepath"]);
            string type = Convert.ToString(ht["type"]);
            // Keeps only the last path segment; for example, a filepath of D:\scenes\shot.mb
            // yields maormbpath "shot.mb".
            string maormbpath = Path.GetFileName(filepath);

            string begin = Convert.ToString(ht["begin"]); //开始时间
            string zonetag = Convert.ToString(ht["zonetag"]); //zonetag只有maya场景解析操作才会用到，其它为空
            string nodetag = Convert.ToString(ht["nodetag"]); //nodetag只有maya场景解析操作才会用到，其它为空
            string isskip = Convert.ToString(ht["isskip"]); //跳过解析任务
            string filetypename = Convert.ToString(ht["filetypename"]); //文件类型:Maya、MAX、MAM

            // This method requires the parameter dictionary to be empty on entry, which the
            // finally block of each BaseModel Execute method leaves it; a leftover key makes
            // AddParameter throw before anything is written.
            AddParameter("@filename", name);
            AddParameter("@suopath", suopath);
            AddParameter("@path", path);
            AddParameter("@start", "3");
            AddParameter("@fxfile", fxfile);
            AddParameter("@maormbpath", maormbpath);
            AddParameter("@type", type);
            AddParameter("@begin", begin);
            AddParameter("@zonetag", zonetag);
            AddParameter("@nodetag", nodetag);
            AddParameter("@isskip", isskip);
            AddParameter("@filetypename", filetypename);

            // Each insert commits in its own transaction, so the pair is not atomic: if the file
            // insert throws, the scenariosanalysis row stays committed. Exceptions are not caught
            // in this method.
            if (ExecuteNonQuery("INSERT INTO scenariosanalysis(type,filename,start,begin,suopath,path,fxfile,maormbpath,zonetag,nodetag,isskip,filetypename) VALUES (@type,@filename,@start,@begin,@suopath,@path,@fxfile,@maormbpath,@zonetag,@nodetag,@isskip,@filetypename)"))
            {
                ClearParameters();
                AddParameter("@name", name);
                AddParameter("@start", "3");
                AddParameter("@path", path);
                AddParameter("@maormbpath", maormbpath);
                AddParameter("@type", type);
                AddParameter("@startime", System.DateTime.Now.ToString());
                // fxbegin receives the same begin as the analysis row. FileModel's methods locate
                // file rows by name plus fxbegin, so this value links the two records.
                AddParameter("@fxbegin", begin);
                AddParameter("@setting", "");
                AddParameter("@zonetag", zonetag);
                AddParameter("@nodetag", nodetag);
                AddParameter("@isskip", isskip);
                AddParameter("@filetypename", filetypename);

                return ExecuteNonQuery("INSERT INTO file(name,start,path,maormbpath,type,startime,fxbegin,setting,zonetag,nodetag,isskip,filetypename) VALUES (@name,@start,@path,@maormbpath,@type,@startime,@fxbegin,@setting,@zonetag,@nodetag,@isskip,@filetypename)");
            }
            return false;
        }

        /// <summary>
        /// 插入或更新开始运行时间记录表
        /// </summary>
        public FileM LoadStart(Hashtable ht, ref string begin, string zonetag)
        {
            FileM model = new FileM();
            DataTable dt = new DataTable();
            // Performs the same find-then-insert-or-update as Insert but also writes the path
            // columns, then reads the row back and maps it into the model. Any exception is
            // swallowed, and the empty model created above is returned.
            try
            {
                string filename = Convert.ToString(ht["fileName"]);
                string path = Convert.ToString(ht["zippath"]);
                string filespath = Convert.ToString(ht["filespath"]);

                string fxfile = Convert.ToString(ht["filepath"]);
                string filepath = Convert.ToString(ht["filepath"]);
                string type = Convert.ToString(ht["type"]);
                string maormbpath = Path.GetFileName(filepath);
                // After these reassignments the suopath column gets ht["outfile"] and the path
                // column gets ht["zippath"], the same mapping AddAnalysis uses.
                path = Convert.ToString(ht["outfile"]);
                filespath = Convert.ToString(ht["zippath"]);
                ClearParameters();
                int count = Select(filename, begin).Rows.Count;
                ClearParameters();
                if (count == 0)
                {
                    AddParameter("@filename", filename);
                    AddParameter("@suopath", path);
                    AddParameter("@path", filespath);
                    AddParameter("@start", "1");
                    AddParameter("@fxfile", fxfile);
                    AddParameter("@maormbpath", maormbpath);
                    AddParameter("@type", type);
                    begin = System.DateTime.Now.ToString();
                    AddParameter("@begin", begin);
                    // zonetag comes from the argument rather than from ht, and isskip starts at
                    // "0". The update branch below leaves both columns as they are.
                    AddParameter("@zonetag", zonetag);
                    AddParameter("@isskip", "0");

                    ExecuteNonQuery("INSERT INTO scenariosanalysis(type,filename,start,begin,suopath,path,fxfile,maormbpath,zonetag,isskip) VALUES (@type,@filename,@start,@begin,@suopath,@path,@fxfile,@maormbpath,@zonetag,@isskip)");
                    dt = Select(filename, begin);
                }
                else
                {
                    AddParameter("@filename", filename);
                    AddParameter("@suopath", path);
                    AddParameter("@path", filespath);
                    AddParameter("@start", "1");
                    AddParameter("@fxfile", fxfile);
                    AddParameter("@maormbpath", maormbpath);
                    AddParameter("@type", type);
                    // Resets end to an empty string, so an existing row loses any end value
                    // written by an earlier run.
                    AddParameter("@end", "");
                    AddParameter("@begin", begin);

                    ExecuteNonQuery("UPDATE scenariosanalysis SET suopath=@suopath,type=@type,start = @start,path = @path,fxfile = @fxfile,maormbpath=@maormbpath,end=@end  WHERE filename = @filename and begin=@begin");
                    dt = Select(filename, begin);
                }
                if (dt.Rows.Count > 0)
                {
                    // CreateItem copies each column into a property with exactly the same name.
                    // Columns with no matching property, or with a value the property type cannot
                    // take, are skipped.
                    model = CreateItem<FileM>(dt.Rows[0]);
                }
            }
            catch (System.Exception) { }
            return model;
        }

        /// <summary>
        ///  查询
        /// </summary>
        /// <returns>datatable</returns>
        public DataTable Select(string filename, string begin)
        {
            // This method only adds parameters, so callers clear the dictionary first. It returns
            // a table in every case: an empty one when nothing matches or when the query throws.
            DataTable dt = new DataTable();
            try
            {
                AddParameter("@filename", filename);
                AddParameter("@begin", begin);
                dt = ExecuteQuery("Select * from  scenariosanalysis where filename =@filename and begin=@begin");
            }
            catch (System.Exception) { }
            return dt;
        }

        /// <summary>
        /// socket插入
        /// </summary>
        /// <param name="ht"></param>
        public void SocketInsert(Hashtable ht)
        {
            // Adds a new row without looking for an existing one. The status is taken verbatim
            // from ht["start"], the begin time is not returned to the caller, and errors are
            // swallowed.
            try
            {
                string filename = Convert.ToString(ht["fileName"]);
                string fxfile = Convert.ToString(ht["filepath"]);
                string type = Convert.ToString(ht["type"]);
                string start = Convert.ToString(ht["start"]);

                ClearParameters();
                AddParameter("@filename", filename);
                AddParameter("@start", start);
                AddParameter("@fxfile", fxfile);
                AddParameter("@type", type);
                AddParameter("@begin", System.DateTime.Now.ToString());

                ExecuteNonQuery("INSERT INTO scenariosanalysis(type,filename,start,begin,fxfile) VALUES (@type,@filename,@start,@begin,@fxfile)");
            }
            catch (System.Exception) { }
        }
    }
}
