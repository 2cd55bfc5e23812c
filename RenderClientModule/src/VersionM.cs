/*
 * Holds one version text for binding: it starts empty, and every assignment raises PropertyChanged
 * named "Version", even when the new text equals the old one.
 */
namespace RenderClient.Module
{
    /// <summary>
    /// A software version offered for the task, such as "maya 2016".
    /// </summary>
    public class VersionM : System.ComponentModel.INotifyPropertyChanged
    {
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

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            // The event field is null while nothing subscribes, so the check keeps the raise from
            // throwing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
    }
}
