/*
 * Bindable message state: a text label, an autoClose flag and an integer timerCount. Each raises
 * PropertyChanged under its own name when set. Nothing here counts down or closes anything; the
 * values are only stored and announced.
 */
namespace RenderClient.Module
{
    public class MessageM : System.ComponentModel.INotifyPropertyChanged
    {
        private string _messagLbl = "";
        public string messagLbl
        {
            get { return _messagLbl; }
            set
            {
                _messagLbl = value;
                OnPropertyChanged("messagLbl");
            }
        }

        private bool _autoClose;
        public bool autoClose
        {
            get { return _autoClose; }
            set
            {
                _autoClose = value;
                OnPropertyChanged("autoClose");
            }
        }

        /// <summary>
        /// Neither this field nor _autoClose has an initializer, so they default to 0 and false
        /// until set. The label starts as an empty string.
        /// </summary>
        private int _timerCount;
        public int timerCount
        {
            get { return _timerCount; }
            set
            {
                _timerCount = value;
                OnPropertyChanged("timerCount");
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
