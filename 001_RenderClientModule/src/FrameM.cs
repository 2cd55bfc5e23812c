namespace RenderClient.Module
{
    /// <summary>
    /// 帧范围, bound as TackSetting.Frame.Begin and .End.
    /// </summary>
    public class FrameM : System.ComponentModel.INotifyPropertyChanged
    {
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
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
    }
}
