/*
 * Gives each subclass instance its own SQLite connection to a per-user database file, together
 * with a string parameter dictionary. Callers clear and add parameters, then call one Execute
 * method. That method opens the connection, runs the statement, then closes it and clears the
 * parameters in a finally block, so bindings never carry over to the next call. The file path is
 * built from the static username when the instance is constructed, so username must be set before
 * any model is created. ConvertTo and CreateItem map DataRows onto objects by property name.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;
using System.IO;
using System.Reflection;

namespace RenderClient.Module
{
    /// <summary>
    /// 数据库操作基类
    /// </summary>
    public class BaseModel
    {
        [NonSerialized]
        protected SQLiteConnection conn;
        private bool isOpen;
        /// <summary>
        /// Static, so one value serves every instance in the process; changing it later does not
        /// move connections that already exist.
        /// </summary>
        public static string username = "";

        /// <summary>
        /// 释放db链接
        /// </summary>
        public void Dispose()
        {
            // Later calls do nothing, because the disposed flag is set by the first call.
            Dispose(true);
        }

        /// <summary>
        /// DataTable转换为实体列表
        /// </summary>
        public static List<T> ConvertTo<T>(DataTable table)

        {

            // A null table gives null; a table with no rows gives an empty list.
            if (table == null) return null;
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow row in table.Rows)
                rows.Add(row);
            return ConvertTo<T>(rows);
        }

        /// <summary>
        /// datarow列表转为实体列表
        /// </summary>
        public static List<T> ConvertTo<T>(List<DataRow> rows)

        {

            List<T> list = null;

            if (rows != null)
            {
                list = new List<T>();
                foreach (DataRow row in rows)
                {
                    T item = CreateItem<T>(row);
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// 由datarow创建实体
        /// </summary>
        public static T CreateItem<T>(DataRow row)
        {
            T obj = default(T);
            if (row != null)
            {
                // T needs a public parameterless constructor. For a BaseModel subclass this also
                // runs the BaseModel constructor, which builds a connection.
                obj = Activator.CreateInstance<T>();

                foreach (DataColumn column in row.Table.Columns)
                {
                    // Matches the column name exactly and case-sensitively; for example, a column
                    // "start" fills a property named "start" but not one named "Start".
                    PropertyInfo prop = obj.GetType().GetProperty(column.ColumnName);
                    // A missing property (prop is null), or a value the property cannot take such
                    // as DBNull or an Int64 for an int property, throws here. The column is then
                    // skipped, and the property keeps its default.
                    try
                    {
                        object value = row[column.ColumnName];
                        prop.SetValue(obj, value, null);
                    }
                    catch(Exception)
                    { }
                }
            }

            return obj;
        }

        public BaseModel()
        {
            try
            {
                init(datasource);
            }
            catch(Exception e)
            { throw e; }
        }

        public BaseModel(string datasource)
        {
            init(datasource);
        }

        /// <summary>
        /// 获取当前用户的数据库路径
        /// </summary>
        /// <returns></returns>
        [System.Web.Script.Serialization.ScriptIgnore]
        protected string datasource
        {
            get
            {
                string data = "";
                if (!string.IsNullOrEmpty(username))
                {
                    data = AppDomain.CurrentDomain.BaseDirectory + @"Db\" + username + @"\db.sql3";
                }
                return data;
            }
        }

        private bool disposed = false;
        private SQLiteConnection connection;
        private Dictionary<string, string> parameters;

        protected void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // isOpen is cleared before the connection is disposed, so that close() below
                    // skips Close() on the disposed connection.
                    isOpen = false;
                    connection.Dispose();
                }

                close();

                disposed = true;
            }
        }

        private void init(string datasource)
        {
            connection = new SQLiteConnection("data source = " + this.datasource);

            parameters = new Dictionary<string, string>();

            isOpen = false;
        }

        private bool checkDbExist()
        {
            if (File.Exists(this.datasource))
            {
                return true;
            }
            return false;
        }

        private void open()
        {
            if (connection.State == ConnectionState.Closed)
            {
                connection.Open();
            }
            isOpen = true;
        }

        private void close()
        {
            if (isOpen)
            {
                connection.Close();
            }

            isOpen = false;
        }

        /// <summary>
        /// 清空参数
        /// </summary>
        public void ClearParameters()
        {
            parameters.Clear();
        }

        /// <summary>
        /// 添加参数
        /// </summary>
        public void AddParameter(string key, string value)
        {
            // Dictionary.Add throws ArgumentException on a duplicate key, so binding the same name
            // twice without ClearParameters in between fails.
            parameters.Add(key, value);
        }

        /// <summary>
        /// 执行更改操作
        /// </summary>
        public bool ExecuteNonQuery(string queryStr)
        {
            try
            {
                open();

                // Disposing the transaction without reaching Commit rolls the statement back, so a
                // failed command leaves no partial change.
                using (SQLiteTransaction trans = connection.BeginTransaction())
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(connection))
                    {
                        cmd.CommandText = queryStr;

                        foreach (KeyValuePair<string, string> kvp in parameters)
                        {
                            // SQLite's column affinity decides the stored type of these string
                            // values; for example, "4" bound to an INTEGER column is stored as 4.
                            cmd.Parameters.Add(new SQLiteParameter(kvp.Key, kvp.Value));
                        }

                        cmd.ExecuteNonQuery();
                    }
                    trans.Commit();
                }
            }
            catch (Exception e)
            {
                // Failures are rethrown rather than returned, so this overload either yields true
                // or throws; it never returns false.
                throw e;
            }
            finally
            {
                close();
                parameters.Clear();
            }
            return true;
        }

        /// <summary>
        /// 执行更改操作
        /// </summary>
        public bool ExecuteNonQuery(List<string> queryStr)
        {
            try
            {
                open();

                using (SQLiteTransaction trans = connection.BeginTransaction())
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(connection))
                    {
                        // All statements share one transaction and run as raw text. The parameter
                        // dictionary is not bound here, only cleared afterwards.
                        for (int i = 0; i < queryStr.Count; i++)
                        {
                            cmd.CommandText = queryStr[i];
                            cmd.ExecuteNonQuery();
                        }
                    }
                    trans.Commit();
                }
            }
            catch (Exception)
            {
                // Any failure, including a null list, rolls back every statement and returns
                // false. An empty list commits nothing and returns true.
                return false;
            }
            finally
            {
                close();
                parameters.Clear();
            }
            return true;
        }

        /// <summary>
        /// 执行查询操作
        /// </summary>
        public DataTable ExecuteQuery(string queryStr)
        {
            DataTable result = new DataTable();
            open();
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(connection))
                {
                    using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
                    {
                        cmd.CommandText = queryStr;
                        foreach (KeyValuePair<string, string> kvp in parameters)
                        {
                            cmd.Parameters.Add(new SQLiteParameter(kvp.Key,kvp.Value));
                        }

                        // A SQLiteException from the query is swallowed below, so an empty table
                        // can mean either no match or a failed query.
                        adapter.Fill(result);
                    }
                }
            }
            catch (SQLiteException)
            {
            }
            finally
            {
                close();
                parameters.Clear();
            }
            return result;
        }

        /// <summary>
        /// 执行
        /// </summary>
        public object ExecuteScalar(string queryStr)
        {
            object result;
            try
            {
                open();

                using (SQLiteCommand cmd = new SQLiteCommand(connection))
                {
                    cmd.CommandText = queryStr;
                    foreach (KeyValuePair<string, string> kvp in parameters)
                    {
                        cmd.Parameters.Add(new SQLiteParameter(kvp.Key, kvp.Value));
                    }

                    // Returns the first column of the first row, or null when there are no rows.
                    // Errors propagate after the finally block closes the connection.
                    result = cmd.ExecuteScalar();
                }
            }
            finally
            {
                close();
                parameters.Clear();
            }


            return result;
        }
    }
}
