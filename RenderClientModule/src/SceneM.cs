/*
 * Holds one camera entry for binding: Scene is its name and start a "True"/"False" string, and
 * each setter raises PropertyChanged under its own name so the bound row refreshes.
 */
namespace RenderClient.Module
{
    /// <summary>
    /// A camera of the scene; start is "True" when it is rendered.
    /// </summary>
    public class SceneM : System.ComponentModel.INotifyPropertyChanged
    {
        private string _Scene = "";
        public string Scene
        {
            get { return _Scene; }
            set
            {
                _Scene = value;
                OnPropertyChanged("Scene");
            }
        }

        /// <summary>
        /// Starts as "False", so a new camera is not rendered until it is set to "True".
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
