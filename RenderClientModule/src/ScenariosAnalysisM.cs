using System.Collections.ObjectModel;

namespace RenderClient.Module
{
    /// <summary>
    /// 场景分析及渲染设置界面的数据. The task settings and the collection are created with it and
    /// never replaced, so the dialogs can bind TackSetting.* at once.
    /// </summary>
    public class ScenariosAnalysisM : System.ComponentModel.INotifyPropertyChanged
    {
        private string _FileName = "";
        public string FileName
        {
            get { return _FileName; }
            set
            {
                _FileName = value;
                OnPropertyChanged("FileName");
            }
        }

        private readonly TackSettingM _TackSetting = new TackSettingM();
        /// <summary>
        /// 任务设置
        /// </summary>
        public TackSettingM TackSetting
        {
            get { return _TackSetting; }
        }

        private readonly ObservableCollection<CheckRetroactionM> _CheckRetroaction = new ObservableCollection<CheckRetroactionM>();
        /// <summary>
        /// 检查反馈
        /// </summary>
        public ObservableCollection<CheckRetroactionM> CheckRetroaction
        {
            get { return _CheckRetroaction; }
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
