/*
 * Holds one scene's render settings as bindable properties and persists them through BaseModel's
 * shared parameter list and query helpers. A row is identified by the pair filename and begin,
 * where begin is the lowercase field and not Frame.Begin. Insert looks for an existing row with
 * Select, then inserts or updates the JSON text of the whole object. Update and UpdateFileType
 * write status fields into the scenariosanalysis and file tables for the same pair, and Delete
 * removes a row named by its arguments. Each writer clears the parameter list before adding its
 * own values, because Select adds to it without clearing.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Web.Script.Serialization;

namespace RenderClient.Module
{
    /// <summary>
    /// Render settings for one scene, keyed by filename and begin. Insert stores the whole object
    /// as JSON in the LogPageSetting table.
    /// </summary>
    public class LogPageSetting : BaseModel, System.ComponentModel.INotifyPropertyChanged
    {
         private  string _cpu ="";
        /// <summary>
        /// Backed by _cpu, and the change is raised under the name "Dom".
        /// </summary>
        public string cpu
        {
            get { return _cpu; }
            set
            {
                _cpu = value;
                OnPropertyChanged("Dom");
            }
        }

        private ObservableCollection<string> _PlugIn = new ObservableCollection<string>();
        public ObservableCollection<string> PlugIn
        {
            get { return _PlugIn; }
            set
            {
                _PlugIn = value;
                OnPropertyChanged("PlugIn");
            }
        }

        private ObservableCollection<string> _Scene = new ObservableCollection<string>();
        public ObservableCollection<string> Scene
        {
            get { return _Scene; }
            set
            {
                _Scene = value;
                OnPropertyChanged("Scene");
            }
        }

        private ObservableCollection<string> _Layer = new ObservableCollection<string>();
        public ObservableCollection<string> Layer
        {
            get { return _Layer; }
            set
            {
                _Layer = value;
                OnPropertyChanged("Layer");
            }
        }

        /// <summary>
        /// Starts null, so JavaScriptSerializer writes it as null in the stored JSON until it is
        /// assigned.
        /// </summary>
        public model.LightRenderModel LightRenderModel { get; set; } = null;

        private string _renderer = string.Empty;
        public string renderer
        {
            get { return _renderer; }
            set
            {
                _renderer = value;
                OnPropertyChanged("renderer");
            }
        }

        private string _Version = "";
        public string Version
        {
            get { return _Version; }
            set
            {
                _Version = value;
                OnPropertyChanged("Version");
            }
        }

        private string _With = "";
        public string With
        {
            get { return _With; }
            set
            {
                _With = value;
                OnPropertyChanged("With");
            }
        }

        private string _Hight = "";
        public string Hight
        {
            get { return _Hight; }
            set
            {
                _Hight = value;
                OnPropertyChanged("Hight");
            }
        }
        /// <summary>
        /// Created up front so Frame.Begin and Frame.End can be bound or set without a null check.
        /// </summary>
        private LogPageFrame _Frame = new LogPageFrame();
        public LogPageFrame Frame
        {
            get { return _Frame; }
            set
            {
                _Frame = value;
                OnPropertyChanged("Frame");
            }
        }
        /// <summary>
        /// filename, source, begin, username and nodetag raise no change notification, so bound
        /// views do not refresh when they are set. They serve as the keys and values for the SQL
        /// below.
        /// </summary>
        private string _filename = "";
        public string filename
        {
            get { return _filename; }
            set
            {
                _filename = value;
            }
        }
        private string _source = "";
        public string source
        {
            get { return _source; }
            set
            {
                _source = value;
            }
        }
        private string _begin = "";
        public string begin
        {
            get { return _begin; }
            set
            {
                _begin = value;
            }
        }
        private string _username = "";
        public string username
        {
            get { return _username; }
            set
            {
                _username = value;
            }
        }
        private string _nodetag = "";
        public string nodetag
        {
            get { return _nodetag; }
            set
            {
                _nodetag = value;
            }
        }

        /// <summary>
        /// Auto-property, null by default. It is written into the serialized JSON along with the
        /// other public properties.
        /// </summary>
        public string PrerenderingFrame { get; set; } = null;

        /// <summary>
        /// Sets start to 3 and stores nodetag on the scenariosanalysis row matching filename and
        /// begin. If no row matches, nothing is written. Exceptions from the query are rethrown to
        /// the caller.
        /// </summary>
        public void Update()
        {
            try
            {
                ClearParameters();
                AddParameter("@filename", this._filename);
                AddParameter("@begin", this._begin);
                AddParameter("@nodetag", this._nodetag);
                ExecuteNonQuery("UPDATE scenariosanalysis SET start=3,nodetag = @nodetag  WHERE filename = @filename and begin  = @begin");
            }
            catch (Exception EX)
            {
                throw EX;
            }
        }

        /// <summary>
        /// Sets the type column of the file table for this object's filename and begin, which map
        /// to that table's name and fxbegin columns. Errors propagate to the caller.
        /// </summary>
        public void UpdateFileType(string type)
        {
            try
            {
                ClearParameters();
                AddParameter("@name", this._filename);
                AddParameter("@fxbegin", this._begin);
                AddParameter("@type", type);
                ExecuteNonQuery("UPDATE file SET type = @type  WHERE name = @name and fxbegin  = @fxbegin");
            }
            catch (Exception EX)
            {
                throw EX;
            }
        }

        /// <summary>
        /// Exceptions from Select, serialization or the write are caught here, and the method
        /// returns normally either way.
        /// </summary>
        public void Insert()
        {
            try
            {
                ClearParameters();
                // Select uses the just-cleared list to find an existing row for this pair. The
                // list is cleared again right after, so the three values below are the only
                // parameters.
                DataTable dataTable = Select();
                ClearParameters();
                JavaScriptSerializer jss = new JavaScriptSerializer();
                // Serializes every public property of this object, including Frame, PlugIn, Scene
                // and Layer, into the single value column.
                string json = jss.Serialize(this);
                AddParameter("@filename", this._filename);
                AddParameter("@begin", this._begin);
                AddParameter("@value", json);
                // Zero matching rows means an insert; one or more means every row with this
                // filename and begin is updated. If Select failed, it returned an empty table, so
                // this path inserts.
                if (dataTable.Rows.Count == 0)
                {
                    ExecuteNonQuery("INSERT INTO LogPageSetting(begin,filename,value) VALUES (@begin,@filename,@value)");
                }
                else
                {
                    ExecuteNonQuery("UPDATE LogPageSetting SET value = @value  WHERE filename = @filename and begin  = @begin");
                }
            }
            catch (Exception EX)
            {

            }
        }


        /// <summary>
        /// Deletes by the given arguments, not by this object's fields. Returns false only when the
        /// query throws, so a delete that matches no row still returns true.
        /// </summary>
        public bool Delete(string filename, string begin)
        {
            try
            {

                ClearParameters();
                this.AddParameter("@filename", filename);
                this.AddParameter("@begin", begin);
                ExecuteNonQuery("Delete from LogPageSetting Where filename = @filename and begin = @begin");
            }
            catch (Exception EX)
            {
                return false;
            }
            return true;
        }

        public DataTable Select()
        {
            DataTable dataTable = new DataTable();
            try
            {
                AddParameter("@filename", this._filename);
                AddParameter("@begin", this._begin);
                dataTable = ExecuteQuery("Select * from  LogPageSetting where filename =@filename and begin=@begin");
              
            }
            catch (Exception EX)
            {
            }
            return dataTable;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }

        }
    }
}
