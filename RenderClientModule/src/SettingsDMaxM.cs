/*
 * Holds extra render settings (cameras, resolution, software versions, plugins, frame range,
 * output type, missing VR file) and stores scene-analysis rows through the parameter and query
 * helpers inherited from BaseModel. Insert takes its values from a Hashtable and calls Select to
 * count rows with the same filename and begin. It then inserts a new row or updates the matching
 * ones. The parameters are kept on the shared base object and build up between calls, so they are
 * cleared before Select and again before the insert or update values are bound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RenderClient.Module
{
    /// <summary>
    /// 渲染所需的更多设置
    /// </summary>
    public class SettingsDMaxM : BaseModel
    {
        public string[] renderCameras
        {
            get { return _renderCameras; }
            set { _renderCameras = value; }
        }

        public ArrayList otherCameras
        {
            get { return _otherCameras; }
            set { _otherCameras = value; }
        }
        // 分辨率
        public string resolution
        {
            get { return _resolution; }
            set { _resolution = value; }
        }

        // 软件版本
        public string appVersion
        {
            get { return _appVersion; }
            set { _appVersion = value; }
        }

        // 软件版本
        public string realAppVersion
        {
            get { return _realAppVersion; }
            set { _realAppVersion = value; }
        }

        // 插件
        public List<Hashtable> plugins
        {
            get { return _plugins; }
            set { _plugins = value; }
        }

        // 帧范围，比如：1-5
        public string frameRange
        {
            get { return _frameRange; }
            set { _frameRange = value; }
        }

        // 输出文件类型，默认为 PNG ， PNG/JPEG
        public string outputType
        {
            get { return _outputType; }
            set { _outputType = value; }
        }

        // 丢失的 VR 文件
        public string VR_MissVRfile
        {
            get { return _VR_MissVRfile; }
            set { _VR_MissVRfile = value; }
        }

        /// <summary>
        /// Starts as a one-element array whose only entry is null, not as an empty array.
        /// </summary>
        private string[] _renderCameras = new string[1];
        private ArrayList _otherCameras = new ArrayList();
        // 分辨率
        private string _resolution = "";
        // 软件版本
        private string _appVersion = "";
        // 软件版本
        private string _realAppVersion = "";
        // 插件
        private List<Hashtable> _plugins = new List<Hashtable>();
        // 帧范围，比如：1-5
        private string _frameRange = "";
        // 输出文件类型，默认为 PNG ， PNG/JPEG
        private string _outputType = "";
        // 丢失的 VR 文件
        private string _VR_MissVRfile = "";

        /// <summary>
        /// 向场景分析表中插入数据
        /// </summary>
        public void Insert(Hashtable ht)
        {
            // Convert.ToString turns a missing key (null) into an empty string, so absent
            // Hashtable entries become empty strings rather than nulls.
            string filename = Convert.ToString(ht["filename"]);
            string settings = Convert.ToString(ht["settings"]);
            string begin = Convert.ToString(ht["begin"]);
            string analysis = Convert.ToString(ht["analysis"]);
            string fxfile = Convert.ToString(ht["fxfile"]);
            string unfilelist = Convert.ToString(ht["unfilelist"]);
            //执行插入
            try
            {
                // Clears leftover parameters so Select binds only @filename and @begin.
                this.ClearParameters();
                int count = Select(filename, begin);
                // Select adds @filename and @begin and never removes them, so they are cleared
                // here before the same names are added again below.
                this.ClearParameters();
                // No row with this filename and begin exists, so a new row is written; its begin
                // is the current time, not the begin passed in.
                if (count == 0)
                {
                    this.AddParameter("@filename", filename);
                    this.AddParameter("@settings", settings);
                    this.AddParameter("@analysis", analysis);
                    this.AddParameter("@fxfile", fxfile);
                    // Both branches set start to the fixed text "2".
                    this.AddParameter("@start", "2");
                    // DateTime.Now.ToString() uses the current culture's format, so the stored
                    // text depends on the machine's regional settings.
                    this.AddParameter("@begin", DateTime.Now.ToString());
                    this.AddParameter("@unfilelist", unfilelist);
                    this.ExecuteNonQuery("INSERT INTO scenariosanalysis(filename,settings,start,begin,analysis,fxfile,unfilelist) VALUES (@filename,@settings,@start,@begin,@analysis,@fxfile,@unfilelist)");
                }
                else
                {
                    // Matching rows exist, so they are updated in place and the end time is set to
                    // now; every row that matches both filename and begin is changed.
                    this.AddParameter("@filename", filename);
                    this.AddParameter("@settings", settings);
                    this.AddParameter("@analysis", analysis);
                    this.AddParameter("@fxfile", fxfile);
                    this.AddParameter("@start", "2");
                    this.AddParameter("@begin", begin);
                    this.AddParameter("@end", DateTime.Now.ToString());
                    this.AddParameter("@unfilelist", unfilelist);
                    this.ExecuteNonQuery("UPDATE scenariosanalysis SET settings  = @settings ,analysis=@analysis,start = @start,end=@end,fxfile=@fxfile,unfilelist=@unfilelist  WHERE filename = @filename and begin = @begin");
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }
        }


        /// <summary>
        /// 判断场景文件是否存在
        /// </summary>
        /// <param name="filename">场景名</param>
        /// <returns>返回场景条数</returns>
        public int Select(string filename, string begin)
        {
            // Counts rows matching both filename and begin. It does not clear parameters first, so
            // the caller must call ClearParameters before calling it.
            DataTable dt = new DataTable();
            try
            {
                this.AddParameter("@filename", filename);
                this.AddParameter("@begin", begin);
                dt = this.ExecuteQuery("Select * from  scenariosanalysis where filename =@filename and begin=@begin");
            }
            catch (Exception ex)
            {

            }
            return dt.Rows.Count;
        }
    }
}
