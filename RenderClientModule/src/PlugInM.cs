/*
 * Holds one plugin entry for binding: PlugIn is its display text and CurrentPlugIn a
 * "True"/"False" string, and each setter raises PropertyChanged under its own name so bound
 * controls refresh.
 */
namespace RenderClient.Module
{
    /// <summary>
    /// A plugin, "name version"; CurrentPlugIn is "True" when it is used.
    /// </summary>
    public class PlugInM : System.ComponentModel.INotifyPropertyChanged
    {
        private string _PlugIn = "";
        public string PlugIn
        {
            get { return _PlugIn; }
            set
            {
                _PlugIn = value;
                OnPropertyChanged("PlugIn");
            }
        }

        /// <summary>
        /// Starts as "False", so a new entry counts as unused until it is set to "True".
        /// </summary>
        private string _CurrentPlugIn = "False";
        public string CurrentPlugIn
        {
            get { return _CurrentPlugIn; }
            set
            {
                _CurrentPlugIn = value;
                OnPropertyChanged("CurrentPlugIn");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Nothing is raised when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
    }
}
