using System;
using System.IO;

namespace RenderClient.Module
{
    /// <summary>
    /// Writes what an analysed scene leaves in the database: its analysis text, the upload row of
    /// its zip, and the removal of its row.
    /// </summary>
    public class AnalysisM : BaseModel
    {
        /// <summary>
        /// Stores the text of analysis.log in the row of the analysis. Errors reach the caller.
        /// </summary>
        public void UpdateAnalysis(string filename, string analysis, string begin)
        {
            try
            {
                ClearParameters();
                AddParameter("@filename", filename);
                AddParameter("@analysis", analysis);
                AddParameter("@begin", begin);
                ExecuteNonQuery("UPDATE scenariosanalysis SET analysis = @analysis WHERE filename = @filename and begin = @begin");
            }
            catch (Exception)
            { throw; }
        }

        /// <summary>
        /// Makes the upload row in table file for the zipped scene: name is the zip's file name and
        /// fxbegin the analysis begin, the key UploadM.SelectCurrent looks up. setting takes the
        /// scene's settings JSON. A row left by an earlier submit of the same zip is replaced, so
        /// the upload starts from its first part. Errors reach the caller, as in AddAnalysis.
        /// </summary>
        public void SubmitTask(FileM fm)
        {
            string name = Path.GetFileName(fm.path);
            ClearParameters();
            AddParameter("@name", name);
            AddParameter("@fxbegin", fm.begin);
            ExecuteNonQuery("DELETE FROM file WHERE name = @name and fxbegin = @fxbegin");

            ClearParameters();
            AddParameter("@name", name);
            AddParameter("@fxbegin", fm.begin);
            AddParameter("@start", "3");
            AddParameter("@path", fm.path);
            // The scene's own file name, as LoadStart stores it in scenariosanalysis.
            AddParameter("@maormbpath", Path.GetFileName(fm.fxfile));
            AddParameter("@type", fm.type);
            AddParameter("@startime", DateTime.Now.ToString());
            AddParameter("@setting", fm.settings);
            AddParameter("@zonetag", fm.zonetag);
            AddParameter("@nodetag", fm.nodetag);
            AddParameter("@isskip", fm.isskip);
            ExecuteNonQuery("INSERT INTO file(name,fxbegin,start,path,maormbpath,type,startime,setting,zonetag,nodetag,isskip) VALUES (@name,@fxbegin,@start,@path,@maormbpath,@type,@startime,@setting,@zonetag,@nodetag,@isskip)");
        }

        /// <summary>
        /// Removes the row of the analysis, before it is analysed again or when the user deletes
        /// it. Its upload row stays, since a render submitted from it reads that row.
        /// </summary>
        public void DeleteFile(FileM fm)
        {
            try
            {
                ClearParameters();
                AddParameter("@filename", fm.filename);
                AddParameter("@begin", fm.begin);
                ExecuteNonQuery("DELETE FROM scenariosanalysis WHERE filename = @filename and begin = @begin");
            }
            catch (Exception)
            { }
        }
    }
}
