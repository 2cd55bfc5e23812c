/*
 * Holds one render layer's name and its flag as text for binding; each assignment raises
 * PropertyChanged with that property's own name, whether or not the value changed.
 */
namespace RenderClient.Module
{
    /// <summary>
    /// A Maya render layer; start is "True" when it is rendered.
    /// </summary>
    public class renderLayersM : System.ComponentModel.INotifyPropertyChanged
    {
        private string _Layer = "";
        public string Layer
        {
            get { return _Layer; }
            set
            {
                _Layer = value;
                OnPropertyChanged("Layer");
            }
        }

        /// <summary>
        /// Starts as "False" rather than empty, unlike Layer, so a newly created row is an
        /// unselected one.
        /// </summary>
        private string _start = "False";
        public string start
        {
            get { return _start; }
            set
            {
                _start = value;
                OnPropertyChanged("start");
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
