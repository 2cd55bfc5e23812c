/*
 * Represents one row of the file table as a bindable object and also reads that table. RevSelect
 * returns the raw rows, SelectCurrent loads the row for this instance's name and fxbegin, and
 * Select builds one UploadM per row for a zonetag. Both loaders keep the raw status code in
 * startCode and pass it through the start property, whose getter swaps codes 0, 1 and 2 for
 * display text. They also turn curentline and splitlen into a percentage string. startBackground
 * picks a value from constValue for either form of the status.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace RenderClient.Module
{
    /// <summary>
    /// One row of the local file table, with status and progress already turned into display text.
    /// It also runs its own queries through BaseModel.
    /// </summary>
    public class UploadM : BaseModel, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Together with name, this identifies a row of the file table; SelectCurrent uses both as
        /// the lookup key.
        /// </summary>
        private  string _fxbegin;
        public string fxbegin
        {
            get { return _fxbegin; }
            set
            {
                _fxbegin = value;
                OnPropertyChanged("fxbegin");
            }
        }

        /// <summary>
        /// prTop, pr and prEnd, each with its own visibility string, are plain bindable strings
        /// that nothing in this class sets.
        /// </summary>
        private string _prTop;
        public string prTop
        {
            get { return _prTop; }
            set
            {
                _prTop = value;
                OnPropertyChanged("prTop");
            }
        }
        private string _prTopVisibility;
        public string prTopVisibility
        {
            get { return _prTopVisibility; }
            set
            {
                _prTopVisibility = value;
                OnPropertyChanged("prTopVisibility");
            }
        }

        private string _pr;
        public string pr
        {
            get { return _pr; }
            set
            {
                _pr = value;
                OnPropertyChanged("pr");
            }
        }


        private string _prVisibility;
        public string prVisibility
        {
            get { return _prVisibility; }
            set
            {
                _prVisibility = value;
                OnPropertyChanged("prVisibility");
            }
        }


        private string _prEndVisibility;
        public string prEndVisibility
        {
            get { return _prEndVisibility; }
            set
            {
                _prEndVisibility = value;
                OnPropertyChanged("prEndVisibility");
            }
        }


        private string _prEnd;
        public string prEnd
        {
            get { return _prEnd; }
            set
            {
                _prEnd = value;
                OnPropertyChanged("prEnd");
            }
        }


        private string _type;
        public string type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("type");
            }
        }

        /// <summary>
        /// maormbpath, md5, startime, endtime and type are copied as text from their columns by
        /// both loaders.
        /// </summary>
        private string _maormbpath;
        public string maormbpath
        {
            get { return _maormbpath; }
            set
            {
                _maormbpath = value;
                OnPropertyChanged("maormbpath");
            }
        }

        private  string _md5;
        public string md5
        {
            get { return _md5; }
            set
            {
                _md5 = value;
                OnPropertyChanged("md5");
            }
        }


        private string _endtime;
        public string endtime
        {
            get { return _endtime; }
            set
            {
                _endtime = value;
                OnPropertyChanged("endtime");
            }
        }


        private string _startime;
        public string startime
        {
            get { return _startime; }
            set
            {
                _startime = value;
                OnPropertyChanged("startime");
            }
        }

        /// <summary>
        /// After loading, this holds the progress as percent text such as "75%", not the raw line
        /// count from the table.
        /// </summary>
        private string _curentline;
        public string curentline
        {
            get { return _curentline; }
            set
            {
                _curentline = value;
                OnPropertyChanged("curentline");
            }
        }



        private string _start;
        public string start
        {
            get
            {
                
                // The getter rewrites _start in place. Reading a stored "1" returns "上传中", and
                // from then on the field holds that text, so the numeric code survives only in
                // startCode. Other values, including empty and null, are returned unchanged.
                if (!string.IsNullOrEmpty(_start))
                {
                    if (_start.Equals("0"))
                    { 
                        _start = "暂停";
                    } else if (_start.Equals("1"))
                    {
                        _start = "上传中"; }
                    else if (_start.Equals("2"))
                    {
                        _start = "完成";
                    }
                }
                return _start;
            }
            // Setting a code again raises start, and the next read converts it again.
            set
            {
                _start = value;
                OnPropertyChanged("start");
            }
        }

        /// <summary>
        /// Holds the raw start column value, which the conversion in start's getter does not touch.
        /// </summary>
        private string _startCode;
        public string startCode
        {
            get
            {
                return _startCode;
            }
            set
            {
                _startCode = value;
                OnPropertyChanged("startCode");
            }
        }

        private string _startBackground = "";
        public string startBackground
        {
            get
            {

                // Checks both the code and the display text, because start's getter may already
                // have replaced one with the other. _start must be set before this is read, since
                // Equals is called on it. For any value other than these six, the last assigned
                // background is returned.
                if (_start.Equals("2") || _start.Equals("完成"))
                {
                    _startBackground = constValue.start2;
                }else if (_start.Equals("1") || _start.Equals("上传中"))
                {
                    _startBackground = constValue.start1;
                } else if (_start.Equals("0") || _start.Equals("暂停"))
                {
                    _startBackground = constValue.startF1;
                }
                return _startBackground;
            }
            set
            {
                _startBackground = value;
                OnPropertyChanged("startBackground");
            }
        }


        /// <summary>
        /// The split count as text. The loaders parse it as an integer and divide curentline by it.
        /// </summary>
        private string _splitlen;
        public string splitlen
        {
            get { return _splitlen; }
            set
            {
                _splitlen = value;
                OnPropertyChanged("splitlen");
            }
        }

        private string _name;
        public string name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("name");
            }
        }

        /// <summary>
        /// A second name for the same _name field. Setting it raises the name notification, not
        /// nameTime.
        /// </summary>
        public string nameTime
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("name");
            }
        }
        private string _path;
        public string path
        {
            get { return _path; }
            set
            {
                _path = value;
                OnPropertyChanged("path");
            }
        }


        private string _nameb;
        public string nameb
        {
            get { return _nameb; }
            set
            {
                _nameb = value;
                OnPropertyChanged("nameb");
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

        }

        /// <summary>
        /// Select filters on this column; SelectCurrent copies it but does not use it as a key.
        /// </summary>
        private string _zonetag;
        public string zonetag
        {
            get { return _zonetag; }
            set
            {
                _zonetag = value;
                OnPropertyChanged("zonetag");
            }
        }

        private string _nodetag;
        public string nodetag
        {
            get { return _nodetag; }
            set
            {
                _nodetag = value;
                OnPropertyChanged("nodetag");
            }
        }


        private string _isskip;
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
        /// Auto-property without notification, filled only by Select.
        /// </summary>
        public string filetypename { get; set; }


        /// <summary>
        /// Returns all rows of the file table, unfiltered, or an empty table if the query throws.
        /// </summary>
        public DataTable RevSelect()
        {
            DataTable dataTable = new DataTable();
            try
            {
                dataTable = ExecuteQuery("Select * from  file ");
            }
            catch (Exception EX)
            {
            }
            return dataTable;
        }

        /// <summary>
        /// Returns a new UploadM, not this instance. With no matching row, or on an error before
        /// the first assignment, its fields stay null. Unlike Select, it does not read isskip or
        /// filetypename.
        /// </summary>
        public UploadM SelectCurrent()
        {
            DataTable dataTable = new DataTable();
            UploadM uploadModel = new UploadM();
            try
            {
                // Parameters are cleared first because the BaseModel list is shared across this
                // object's queries.
                ClearParameters();
                AddParameter("@name", name);
                AddParameter("@fxbegin", fxbegin);
                dataTable = ExecuteQuery("Select * from  file where name =@name and fxbegin = @fxbegin");
                if (dataTable.Rows.Count > 0)
                {
                    uploadModel.name = Convert.ToString(dataTable.Rows[0]["name"]);
                    uploadModel.splitlen = Convert.ToString(dataTable.Rows[0]["splitlen"]);
                    uploadModel.start = Convert.ToString(dataTable.Rows[0]["start"]);
                    // A raw copy of the same column, kept because start's getter turns the code
                    // into text on its first read.
                    uploadModel.startCode =Convert.ToString( dataTable.Rows[0]["start"]);
                    uploadModel.nodetag = Convert.ToString(dataTable.Rows[0]["nodetag"]);
                    uploadModel.zonetag = Convert.ToString(dataTable.Rows[0]["zonetag"]);
                    // An empty splitlen counts as 0 and gives "0%" without dividing. A non-numeric
                    // value throws, and the catch returns the partly filled model.
                    int intsplitlen = Convert.ToInt32(!string.IsNullOrEmpty(uploadModel.splitlen) ? uploadModel.splitlen : "0");
                    if (intsplitlen == 0)
                    {
                        uploadModel.curentline = "0%";
                    }
                    else
                    {
                        // Progress is curentline divided by splitlen, with an empty curentline
                        // read as 0. For example, 30 of 40 gives 0.75, which the "0%" format shows
                        // as "75%".
                        double progress = (Convert.ToDouble(Convert.ToInt32(!string.IsNullOrEmpty(Convert.ToString(dataTable.Rows[0]["curentline"])) ? Convert.ToString(dataTable.Rows[0]["curentline"]) : "0"))) / Convert.ToDouble(intsplitlen);
                        string percentText = progress.ToString("0%");

                        // Reading start here runs its getter, so a stored code 2 compares equal to
                        // "完成" and shows "100%". An unfinished row that rounds up, such as 399 of
                        // 400 giving "100%", is shown as "99%" instead.
                        if ("完成".Equals(uploadModel.start))
                        {
                            uploadModel.curentline = "100%";
                        }
                        else if (percentText.Equals("100%"))
                        {
                            uploadModel.curentline = "99%";
                        }
                        else
                        {
                            uploadModel.curentline = percentText;
                        }
                    }
                    uploadModel.startime = Convert.ToString(dataTable.Rows[0]["startime"]);
                    uploadModel.endtime = Convert.ToString(dataTable.Rows[0]["endtime"]);
                    uploadModel.md5 = Convert.ToString(dataTable.Rows[0]["md5"]);
                    uploadModel.path = Convert.ToString(dataTable.Rows[0]["path"]);
                    uploadModel.maormbpath = Convert.ToString(dataTable.Rows[0]["maormbpath"]);
                    uploadModel.type = Convert.ToString(dataTable.Rows[0]["type"]);
                    uploadModel.fxbegin = Convert.ToString(dataTable.Rows[0]["fxbegin"]);
                }
            }
            catch (Exception EX)
            {


            }
            return uploadModel;
        }

        /// <summary>
        /// Returns one UploadM per file row with this zonetag, ordered by start and then by newest
        /// endtime first. If a row throws during conversion, the rows built before it are returned
        /// and the rest are dropped.
        /// </summary>
        public List<UploadM> Select(String zonetag)
        {
            DataTable dataTable = null;
            List<UploadM> fileList = new List<UploadM>();
            try
            {
                ClearParameters();
                AddParameter("@zonetag", zonetag);
                // Parameters are cleared before @zonetag is added, because earlier queries on this
                // object may have left values in the shared list.
                dataTable = ExecuteQuery("Select * from  file where zonetag=@zonetag order by start  ,endtime desc");
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    // Each item gets name and fxbegin, so SelectCurrent can later reload it from
                    // the table.
                    UploadM uploadModel = new UploadM();
                    uploadModel.name = Convert.ToString(dataTable.Rows[i]["name"]);
                    uploadModel.splitlen = Convert.ToString(dataTable.Rows[i]["splitlen"]);
                    uploadModel.start = Convert.ToString(dataTable.Rows[i]["start"]);
                    uploadModel.startCode = Convert.ToString(dataTable.Rows[i]["start"]);
                    uploadModel.zonetag = Convert.ToString(dataTable.Rows[i]["zonetag"]);
                    uploadModel.nodetag = Convert.ToString(dataTable.Rows[i]["nodetag"]);
                    // Same progress rules as SelectCurrent: an empty splitlen gives "0%", a
                    // finished row gives "100%", and an unfinished one that would round to "100%"
                    // is capped at "99%".
                    int intsplitlen = Convert.ToInt32(!string.IsNullOrEmpty(uploadModel.splitlen) ? uploadModel.splitlen : "0");
                    if (intsplitlen == 0)
                    {
                        uploadModel.curentline = "0%";
                    }
                    else
                    {
                        double progress = (Convert.ToDouble(Convert.ToInt32(!string.IsNullOrEmpty(Convert.ToString(dataTable.Rows[i]["curentline"])) ? Convert.ToString(dataTable.Rows[i]["curentline"]) : "0"))) / Convert.ToDouble(intsplitlen);
                        string percentText = progress.ToString("0%");

                        if ("完成".Equals(uploadModel.start))
                        {
                            uploadModel.curentline = "100%";
                        }
                        else if (percentText.Equals("100%"))
                        {
                            uploadModel.curentline = "99%";
                        }
                        else
                        {
                            uploadModel.curentline = percentText;
                        }
                    }
                    uploadModel.startime = Convert.ToString(dataTable.Rows[i]["startime"]);
                    uploadModel.endtime = Convert.ToString(dataTable.Rows[i]["endtime"]);
                    uploadModel.md5 = Convert.ToString(dataTable.Rows[i]["md5"]);
                    uploadModel.path = Convert.ToString(dataTable.Rows[i]["path"]);
                    uploadModel.maormbpath = Convert.ToString(dataTable.Rows[i]["maormbpath"]);
                    uploadModel.type = Convert.ToString(dataTable.Rows[i]["type"]);
                    uploadModel.fxbegin = Convert.ToString(dataTable.Rows[i]["fxbegin"]);
                    // These two columns are read only by this method, not by SelectCurrent.
                    uploadModel.isskip = Convert.ToString(dataTable.Rows[i]["isskip"]);
                    uploadModel.filetypename = Convert.ToString(dataTable.Rows[i]["filetypename"]);
                    fileList.Add(uploadModel);
                }
            }
            catch (Exception EX)
            {

            }
            return fileList;
        }

    }
}
