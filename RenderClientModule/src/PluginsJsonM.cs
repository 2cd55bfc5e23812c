/*
 * Two bindable types for plugin listings. PluginsJsonM keeps separate PluginsNr collections for
 * maya and dsMax, and each PluginsNr carries a name, a version and an appVersion string. Every
 * setter stores the value and raises PropertyChanged under the property's own name. All strings
 * and collections start non-null, so a fresh instance can be bound without null checks.
 */
using System.Collections.ObjectModel;

namespace RenderClient.Module
{
    public class PluginsJsonM : System.ComponentModel.INotifyPropertyChanged
    {


        /// <summary>
        /// Starts empty. Replacing the collection raises maya, while item changes arrive through
        /// the collection's own CollectionChanged event.
        /// </summary>
        private ObservableCollection<PluginsNr> _maya = new ObservableCollection<PluginsNr>();
        public ObservableCollection<PluginsNr> maya
        {
            get { return _maya; }
            set
            {
                _maya = value;
                OnPropertyChanged("maya");
            }
        }

        private ObservableCollection<PluginsNr> _dsMax= new ObservableCollection<PluginsNr>();
        public ObservableCollection<PluginsNr> dsMax
        {
            get { return _dsMax; }
            set
            {
                _dsMax = value;
                OnPropertyChanged("dsMax");
            }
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

    /// <summary>
    /// A plain entry with no database code. Unlike mayaM and dsmaxM, it has version and appVersion
    /// instead of path, ischeck and type.
    /// </summary>
    public class PluginsNr : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Declared before the fields it serves. With no subscribers the null check skips raising.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }

        }


        private string _name = "";
        public string name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("name");
            }
        }

        private string _version = "";
        public string version
        {
            get { return _version; }
            set
            {
                _version = value;
                OnPropertyChanged("version");
            }
        }

        private string _appVersion = "";
        public string appVersion
        {
            get { return _appVersion; }
            set
            {
                _appVersion = value;
                OnPropertyChanged("appVersion");
            }
        }
    }
}
