/*
 * Keeps system settings (temp and download paths, a user setting object and a software setting
 * collection) as bindable properties, and reads and writes key/value and plugin content rows
 * through the query helpers inherited from BaseModel. Each database method adds named parameters
 * and then runs one SQL statement, so parameter setup must come right before the call that uses
 * it. CreateTable should run before the plugin content methods, because it builds the
 * PluginContent table in the SQLite database and seeds one default row. Most methods catch
 * failures, so callers get an empty or false result instead of an exception.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;

namespace RenderClient.Module
{
    public class SysSetting : BaseModel, INotifyPropertyChanged
    {


        #region 字段和属性

        string _tempPath;
        string _downloadPath;
        public string TempPath
        {
            get { return _tempPath; }
            set
            {
                _tempPath = value;
                OnPropertyChanged("TempPath");
            }
        }
        public string DownloadPath
        {
            get { return _downloadPath; }
            set
            {
                _downloadPath = value;
                OnPropertyChanged("DownloadPath");
            }
        }



        public System.Data.DataTable Select(string key)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            try
            {
                AddParameter("@Key", key);
                dt = ExecuteQuery(@"Select * from  SysSetting where Key =@Key");
            }
            catch (Exception e)
            {
            }
            return dt;
        }

        /// <summary>
        /// Upserts a setting: a lookup with zero rows leads to INSERT, and any other count leads to
        /// UPDATE. For example, saving an existing key replaces its Value rather than adding a
        /// second row.
        /// </summary>
        public void Insert(string key, string value)
        {
            try
            {
                // Clearing both before and after the lookup keeps the @Key that Select adds from
                // being passed twice to the following write.
                ClearParameters();
                int count = Select(key).Rows.Count;
                ClearParameters();
                if (count == 0)
                {
                    AddParameter("@Key", key);
                    AddParameter("@Value", value);
                    ExecuteNonQuery(@"INSERT INTO SysSetting(Key,Value) VALUES (@Key,@Value)");
                }
                else
                {
                    AddParameter("@Key", key);
                    AddParameter("@Value", value);
                    ExecuteNonQuery(@"UPDATE SysSetting SET Value  = @Value   WHERE Key = @Key ");

                }
            }
            catch (Exception e)
            {
            }

        }

        /// <summary>
        /// Replaces the content of rows with the given plugin type and stamps them with the current
        /// time as a culture-formatted string. Returns the result of ExecuteNonQuery, or false when
        /// an exception is thrown.
        /// </summary>
        public bool UpdatePluginContent(string pluginType, string pluginContent)
        {
            bool ret = false;
            try
            {
                ClearParameters();
                AddParameter("@pluginType", pluginType);
                AddParameter("@pluginContent", pluginContent);
                AddParameter("@Datetime", DateTime.Now.ToString());
                ret = ExecuteNonQuery(@"update PluginContent set Content=@pluginContent ,Datetime=@Datetime  where PlugnType=@pluginType ");
            }
            catch (Exception e)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Reads only the first matching row: returns its Content and writes its Datetime into
        /// isUpdate. With no match it returns an empty string and leaves isUpdate as the caller
        /// passed it. Exceptions are rethrown to the caller.
        /// </summary>
        public string GetPluginContent(string pluginType, ref string isUpdate)
        {
            string ret = string.Empty;
            try
            {
                ClearParameters();
                AddParameter("@pluginType", pluginType);
                System.Data.DataTable dt = ExecuteQuery(@"select * from PluginContent where PlugnType=@pluginType ");
                if (dt.Rows.Count > 0)
                {
                    ret = dt.Rows[0]["Content"].ToString();
                    isUpdate = dt.Rows[0]["Datetime"].ToString();
                }

            }
            catch (Exception e)
            {
                throw;
            }
            return ret;
        }

        public void CreateTable()
        {
            try
            {
                // The table is created only when sqlite_master does not report exactly one table
                // named PluginContent, so repeated calls leave an existing table and its rows
                // alone.
                if (ExecuteQuery(@"select count(type) from sqlite_master where type='table' and name='PluginContent' ").Rows[0][0].ToString() != "1")
                {
                    if (ExecuteNonQuery(@"create table PluginContent(PlugnType CHAR,Content char,Datetime char) "))
                    {

                        // Default JSON keyed by plugin name; each entry lists a version, an app
                        // version and environment variables whose paths contain a
                        // {plugin_server_ip} placeholder.
                        string content = @"{
""maya"": {
    ""yeti"": [
      {
          ""version"": ""2.0.17"",
          ""appVersion"": ""2016 x64"",
          ""env"": [
              {""MAYA_MODULE_PATH"": ""//{plugin_server_ip}/plugins/plugins/maya/2016/yeti/yeti_2.0.17""}
          ]
      }
  ],
  ""vrayformaya"": [
      {
          ""version"": ""3.10.01"",
          ""appVersion"": ""2016 x64"",
          ""env"": [
              {""MAYA_MODULE_PATH"": ""//{plugin_server_ip}/plugins/plugins/maya/2016/vray/vray_3.10.01""},
              {""MAYA_RENDER_DESC_PATH"": ""//{plugin_server_ip}/plugins/plugins/maya/2016/vray/vray_3.10.01/vray""},
              {""VRAY_FOR_MAYA2016_MAIN_x64"": ""//{plugin_server_ip}/plugins/plugins/maya/2016/vray/vray_3.10.01/vray""},
              {""VRAY_FOR_MAYA2016_PLUGINS_x64"": ""//{plugin_server_ip}/plugins/plugins/maya/2016/vray/vray_3.10.01/vray/vrayplugins""},
              {""XBMLANGPATH"": ""//{plugin_server_ip}/plugins/plugins/maya/2016/vray/vray_3.10.01/vray/icons""},
              {""PATH"": ""//{plugin_server_ip}/plugins/plugins/maya/2016/vray/vray_3.10.01/cg_path/bin;//{plugin_server_ip}/plugins/plugins/maya/2016/vray/vray_3.10.01/bin;//{plugin_server_ip}/plugins/plugins/maya/2016/vray/vray_3.10.01/vray/bin""},
              {""XGEN_CONFIG_PATH"": ""//{plugin_server_ip}/plugins/plugins/maya/2016/vray/vray_3.10.01/plug-ins/xgen/presets""}
          ]
      }
]
  }
}
";
                        ClearParameters();
                        AddParameter("@content", content);
                        AddParameter("@Datetime", DateTime.Now.ToString());
                        // The seed row is written only after a successful create, with type 'maya'
                        // and an empty Datetime string.
                        ExecuteNonQuery(@"INSERT INTO PluginContent(PlugnType,Content,Datetime) VALUES ('maya',@content,'')");

                    }

                }
            }
            catch (Exception e)
            {
            }

        }




        public UserSetting UserSetting
        {
            get { return _UserSetting; }
            set
            {
                _UserSetting = value;
                OnPropertyChanged("UserSetting");
            }
        }
        public ObservableCollection<SoftwareSetting> SoftwareSetting
        {
            get { return _SoftwareSetting; }
            set
            {
                _SoftwareSetting = value;
                OnPropertyChanged("SoftwareSetting");
            }
        }
        /// <summary>
        /// Both backing fields start with new instances, so the properties return non-null objects
        /// until a caller assigns null.
        /// </summary>
        private UserSetting _UserSetting = new UserSetting();
        private ObservableCollection<SoftwareSetting> _SoftwareSetting = new ObservableCollection<SoftwareSetting>();

        #endregion
        #region 数据属性变更通知
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));

            }
        }
        #endregion
    }
}
