/*
 * Holds a scene's render settings (renderer, output type, cameras, layers, frame range,
 * resolution) and records the settings text per scene in the scenariosanalysis SQLite table
 * through BaseModel's parameter and query helpers. Insert calls Select with the same filename and
 * begin value to count matching rows. When the count is zero it adds a new row; otherwise it
 * updates the row's settings and end time. ClearParameters is called before and after Select
 * because Select adds its own @filename and @begin parameters.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Collections;

namespace RenderClient.Module 
{
    public class SettingM : BaseModel 
    {
        public string VR_MissVRfile { get; set; }
        private string _renderer = string.Empty;
        public string outputType { get; set; }
        /// <summary>
        /// Starts as a one-element array holding null, not as an empty array.
        /// </summary>
        private string[] _renderCameras = new string[1];
        public string[] renderCameras
        {
            get
            {
                return _renderCameras;
            }
            set
            {
                _renderCameras = value;
            }
        }
        /// <summary>
        /// The layer and camera lists start empty but can be set to null through their setters.
        /// </summary>
        private ArrayList _otherCameras = new ArrayList();
        public ArrayList otherCameras
        {
            get
            {
                return _otherCameras; 
            }
            set
            {
                _otherCameras = value;
            }
        }
        
       
        private ArrayList _renderLayers = new ArrayList();
        public ArrayList renderLayers
        {
            get
            {
                return _renderLayers;
            }
            set
            {
                _renderLayers = value;
            }
        }
        private ArrayList _otherLayers = new ArrayList();
        public ArrayList otherLayers
        {
            get
            {
                return _otherLayers;
            }
            set
            {
                _otherLayers = value;
            }
        }
        private string _frameRange = "";
        public string frameRange
        {
            get
            {
                return _frameRange;
            }
            set
            {
                _frameRange = value;
            }
        }
        
        private string _resolution = "";
        public string resolution
        {
            get
            {
                return _resolution;
            }
            set
            {
                _resolution = value;
            }
        }
        public string renderer
        {
            get
            {
                return _renderer;
            }
            set
            {
                _renderer = value;
            }
        }
         
        /// <summary>
        /// Any exception from either statement reaches the caller.
        /// </summary>
        public void Insert(string filename,string settings,string begin)
        {
            try
            {       // sqlite insert
                  ClearParameters();
                  // Zero means no row exists yet for this filename and begin value.
                  int result = Select(filename, begin);
                  ClearParameters(); 
                    // 此场景的第一次操作  添加至数据库                 
                  if (result == 0)
                  { 
                      AddParameter("@filename", filename);
                      AddParameter("@settings", settings);
                      // Both branches write the same start value.
                      AddParameter("@start", "2");
                      // The begin column gets the current time rather than the begin argument, so
                      // a later update only matches if the caller passes back this stored string.
                      AddParameter("@begin", System.DateTime.Now.ToString());
                      ExecuteNonQuery("INSERT INTO scenariosanalysis(filename,settings,start,begin) VALUES (@filename,@settings,@start,@begin)");
                  }
                  else   // 修改最近操作该场景时的参数设置
                  {
                      AddParameter("@filename", filename);
                      AddParameter("@settings", settings);
                      AddParameter("@start", "2");
                      AddParameter("@begin", begin);
                      // DateTime.ToString uses the current culture, so stored times can differ in
                      // format between machines.
                      AddParameter("@end", System.DateTime.Now.ToString());
                      // The row is matched by exact string equality on filename and begin, the
                      // same test Select uses.
                      ExecuteNonQuery("UPDATE scenariosanalysis SET settings  = @settings ,start = @start,end=@end  WHERE filename = @filename and begin = @begin");
                  }                 
            }
            catch (System.Exception )
            {
                throw;
            }
        }
        public int Select(string filename,string begin)
        {
            DataTable dt = new DataTable();
            try
            {
                // Select does not clear earlier parameters itself, so callers clear them before
                // calling it.
                AddParameter("@filename", filename); 
                AddParameter("@begin", begin);
                dt = ExecuteQuery("Select * from  scenariosanalysis where filename =@filename and begin=@begin");
            }
            catch (System.Exception)
            {
            }
            // If the query throws, dt stays the empty table made above, so this returns 0 and
            // Insert takes the insert path.
            return dt.Rows.Count;
        }
    }
}
