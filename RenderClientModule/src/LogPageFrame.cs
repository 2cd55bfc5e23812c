/*
 * Bindable frame range for a render setting, made of three strings: FrameSpace, Begin and End.
 * Each starts as an empty string and raises PropertyChanged under its own name when set.
 * LogPageSetting holds one in its Frame property, so these values travel inside the JSON that
 * LogPageSetting.Insert stores.
 */
namespace RenderClient.Module
{
    public class LogPageFrame : System.ComponentModel.INotifyPropertyChanged
    {
        private string _FrameSpace = "";
        public string FrameSpace
        {
            get { return _FrameSpace; }
            set
            {
                _FrameSpace = value;
                OnPropertyChanged("FrameSpace");
            }
        }

        private string _Begin = "";
        public string Begin
        {
            get { return _Begin; }
            set
            {
                _Begin = value;
                OnPropertyChanged("Begin");
            }
        }


        private string _End = "";
        public string End
        {
            get { return _End; }
            set
            {
                _End = value;
                OnPropertyChanged("End");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            // With no subscribers the event field is null, so the check skips raising.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }

        }
    }
}
