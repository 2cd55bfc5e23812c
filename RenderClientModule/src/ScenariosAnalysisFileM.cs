using System;
using System.Collections.Generic;
using System.Data;

namespace RenderClient.Module
{
    /// <summary>
    /// Reads the scenariosanalysis table as FileM rows for the analysis list. Errors give an empty
    /// result, like the other models.
    /// </summary>
    public class ScenariosAnalysisFileM : BaseModel
    {
        /// <summary>
        /// The rows of one zone, the newest first.
        /// </summary>
        public List<FileM> Select(string zonetag)
        {
            List<FileM> list = new List<FileM>();
            try
            {
                ClearParameters();
                AddParameter("@zonetag", zonetag);
                list = ConvertTo<FileM>(ExecuteQuery("Select * from scenariosanalysis where zonetag = @zonetag order by rowid desc"));
            }
            catch (Exception)
            { }
            return list;
        }

        /// <summary>
        /// At most n rows whose start code is start, the oldest first; the timer asks for "-2",
        /// the rows waiting to be analysed again, one at a time.
        /// </summary>
        public List<FileM> Select(string start, int n)
        {
            List<FileM> list = new List<FileM>();
            try
            {
                ClearParameters();
                AddParameter("@start", start);
                AddParameter("@n", Convert.ToString(n));
                list = ConvertTo<FileM>(ExecuteQuery("Select * from scenariosanalysis where start = @start order by rowid limit @n"));
            }
            catch (Exception)
            { }
            return list;
        }

        /// <summary>
        /// The row of one analysis; an empty FileM when there is none.
        /// </summary>
        public FileM Select(string filename, string begin)
        {
            FileM model = new FileM();
            try
            {
                ClearParameters();
                AddParameter("@filename", filename);
                AddParameter("@begin", begin);
                DataTable dt = ExecuteQuery("Select * from scenariosanalysis where filename = @filename and begin = @begin");
                if (dt.Rows.Count > 0)
                {
                    model = CreateItem<FileM>(dt.Rows[0]);
                }
            }
            catch (Exception)
            { }
            return model;
        }
    }
}
