/*
 * Prepares the local database: CreateDataBase builds it from a script when its file does not
 * exist, and UpdateStart resets rows left in progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RenderClient.Module
{
    public class loginM : BaseModel 
    {
        /// <summary>
        /// Creates the current user's folder and database from db.sql beside the program when the
        /// database is missing. BaseModel.username must be set first.
        /// </summary>
        public bool CreateDataBase()
        {
            if (File.Exists(datasource))
            {
                return true;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(datasource));
            string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "db.sql"));
            // Each ';' ends a statement, so db.sql must not use ';' anywhere else. Blank pieces,
            // such as the text after the final ';', are dropped.
            List<string> tables = schema.Split(';').Where(s => !string.IsNullOrWhiteSpace(s)).ToList();
            return ExecuteNonQuery(tables);
        }

        /// <summary>
        /// Resets rows with status 1: scenariosanalysis rows become -1, and file and downfile rows
        /// become 0, which UploadM shows as the paused text. Exceptions are caught and ignored.
        /// </summary>
        public void UpdateStart()
        {
            try
            {
                ClearParameters();
                ExecuteNonQuery("UPDATE scenariosanalysis SET start = -1 WHERE start = 1 ");
                ClearParameters();
                ExecuteNonQuery("UPDATE file SET start = 0 WHERE start = 1 ");
                ClearParameters();
                ExecuteNonQuery("UPDATE downfile SET start = 0 WHERE start = 1 ");
                
            }
            catch (Exception EX)
            {
                
            }
        }
    }
}
