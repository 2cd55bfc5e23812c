/*
 * Holds one analysed scene as bindable string properties. Every setter stores its value and raises
 * PropertyChanged under the property's own name, so bound list cells refresh at once. The start
 * property turns the stored state code into a display label, and startBackground derives the row
 * colour from that label through constValue, which is why setting start notifies both names. Every
 * field starts as an empty string except ischeck, which starts unchecked as "False".
 */
namespace RenderClient.Module
{
    /// <summary>
    /// One row of the scenariosanalysis table, filled by BaseModel.CreateItem by column name. The
    /// table stores start as a code, and the start getter shows it as the label the views compare.
    /// </summary>
    public class FileM : System.ComponentModel.INotifyPropertyChanged
    {
        private string _filename = "";
        public string filename
        {
            get { return _filename; }
            set
            {
                _filename = value;
                OnPropertyChanged("filename");
            }
        }

        private string _begin = "";
        public string begin
        {
            get { return _begin; }
            set
            {
                _begin = value;
                OnPropertyChanged("begin");
            }
        }

        private string _end = "";
        public string end
        {
            get { return _end; }
            set
            {
                _end = value;
                OnPropertyChanged("end");
            }
        }

        private string _type = "";
        public string type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("type");
            }
        }

        private string _settings = "";
        public string settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged("settings");
            }
        }

        private string _analysis = "";
        public string analysis
        {
            get { return _analysis; }
            set
            {
                _analysis = value;
                OnPropertyChanged("analysis");
            }
        }

        private string _unfilelist = "";
        public string unfilelist
        {
            get { return _unfilelist; }
            set
            {
                _unfilelist = value;
                OnPropertyChanged("unfilelist");
            }
        }

        private string _suopath = "";
        public string suopath
        {
            get { return _suopath; }
            set
            {
                _suopath = value;
                OnPropertyChanged("suopath");
            }
        }

        private string _path = "";
        public string path
        {
            get { return _path; }
            set
            {
                _path = value;
                OnPropertyChanged("path");
            }
        }

        private string _fxfile = "";
        public string fxfile
        {
            get { return _fxfile; }
            set
            {
                _fxfile = value;
                OnPropertyChanged("fxfile");
            }
        }

        private string _zonetag = "";
        public string zonetag
        {
            get { return _zonetag; }
            set
            {
                _zonetag = value;
                OnPropertyChanged("zonetag");
            }
        }

        private string _nodetag = "";
        public string nodetag
        {
            get { return _nodetag; }
            set
            {
                _nodetag = value;
                OnPropertyChanged("nodetag");
            }
        }

        private string _isskip = "";
        public string isskip
        {
            get { return _isskip; }
            set
            {
                _isskip = value;
                OnPropertyChanged("isskip");
            }
        }

        /// <summary>
        /// Starts as "False", so a new row shows an unchecked box until the binding writes "True".
        /// </summary>
        private string _ischeck = "False";
        /// <summary>
        /// "True" or "False", bound to the check box of the row.
        /// </summary>
        public string ischeck
        {
            get { return _ischeck; }
            set
            {
                _ischeck = value;
                OnPropertyChanged("ischeck");
            }
        }

        private string _start = "";
        /// <summary>
        /// Codes 1 (analysing), 2 (analysed), 3 (submitted or analysis skipped), -1 (failed) and
        /// -2 (waiting to be analysed again) are shown as labels; a label passes through.
        /// </summary>
        public string start
        {
            // The getter writes the label back into _start, so after the first read the field
            // holds the label, not the code. For example "2" becomes "完成", and every later read
            // returns "完成" unchanged, since a label matches no code.
            get
            {
                if (_start.Equals("1"))
                {
                    _start = "分析中";
                }
                else if (_start.Equals("2") || _start.Equals("3"))
                {
                    _start = "完成";
                }
                else if (_start.Equals("-1"))
                {
                    _start = "分析失败";
                }
                else if (_start.Equals("-2"))
                {
                    _start = "等待分析";
                }
                return _start;
            }
            set
            {
                // Null is stored as "" because the getter calls Equals on _start and would throw a
                // NullReferenceException on null; "" matches no code and is returned as is.
                _start = value ?? "";
                OnPropertyChanged("start");
                // The colour is computed from start, so a new state must also notify
                // startBackground or the row keeps its old colour.
                OnPropertyChanged("startBackground");
            }
        }

        /// <summary>
        /// The colour of the row, taken from its state.
        /// </summary>
        public string startBackground
        {
            get
            {
                // Reading start here can also convert _start from its code to its label.
                string label = start;
                // Worked example: stored "-1" reads as 分析失败 and gives startF1, while "1", "-2", ""
                // or any unknown value fall through to start1.
                if (label.Equals("完成"))
                {
                    return constValue.start2;
                }
                if (label.Equals("分析失败"))
                {
                    return constValue.startF1;
                }
                return constValue.start1;
            }
            // The value is ignored; setting only re-raises the notification so bindings read the
            // getter again.
            set { OnPropertyChanged("startBackground"); }
        }

        /// <summary>
        /// Nothing is raised when no handler is attached; the names passed here must match the
        /// property names exactly for bindings to update.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
