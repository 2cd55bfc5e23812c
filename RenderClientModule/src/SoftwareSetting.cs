/*
 * Holds one software entry (an auto flag, a name, an app string, an integer app type and a path)
 * as a bindable object. Each property setter stores the value and then raises PropertyChanged with
 * the property's own name, so bound views refresh on each assignment.
 */
using System.ComponentModel;

namespace RenderClient.Module
{
    public class SoftwareSetting : INotifyPropertyChanged
    {

      
        #region 数据属性变更通知
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name only when at least one handler is attached;
        /// with no subscribers the call does nothing.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
 
            }
        }
        #endregion

        #region 字段和属性
        bool _auto;
        string _name;
        string _app;
        int _appType;
        string _path;
        public bool auto
        {
            get { return _auto; }
            // Raises the notification on every assignment, even when the new value equals the old
            // one.
            set 
            {
                _auto = value;
                OnPropertyChanged("auto");
            }
        }
        public string name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("name");
            }

        }
        public string app
        {
            get { return _app; }
            set
            {
                _app = value;
                OnPropertyChanged("app");
            }
        }
        public int appType
        {
            get { return _appType; }
            set
            {
                _appType = value;
                OnPropertyChanged("appType");
            }
        }
        public string path
        {
            get { return _path; }
            set
            {
                _path = value;
                OnPropertyChanged("path");
            }
        }
        #endregion
    }
}
