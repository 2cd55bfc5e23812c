/*
 * Bindable holder for a list of UploadM rows and one string, aaa. Each setter stores the value and
 * raises PropertyChanged under the property's own name.
 */
using System.Collections.ObjectModel;


namespace RenderClient.Module
{
    public class FileUploadM : System.ComponentModel.INotifyPropertyChanged
    {
        private ObservableCollection<UploadM> _FileUpload = new ObservableCollection<UploadM>();
        public ObservableCollection<UploadM> FileUpload
        {
            get { return _FileUpload; }
            set
            {
                _FileUpload = value;
                // Only replacing the whole collection raises this. Adding or removing items is
                // reported by the ObservableCollection's own CollectionChanged event.
                OnPropertyChanged("FileUpload");
            }
        }

        private string _aaa;
        public string aaa
        {
            get { return _aaa; }
            set
            {
                _aaa = value;
                OnPropertyChanged("aaa");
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
}
