using System.Collections.ObjectModel;

namespace RenderClient.Module
{
    /// <summary>
    /// The task settings of ScenariosAnalysisM, edited in the render-settings dialog. LogPageSetting
    /// is their stored form: CheckNum is cpu, VersionCurrent is Version, the checked Scene,
    /// RenderLayers and PlugIn rows are Scene, Layer and PlugIn, and Frame with FrameSpace is
    /// Frame. Like there, the texts start empty and the collections are created with it.
    /// </summary>
    public class TackSettingM : System.ComponentModel.INotifyPropertyChanged
    {
        private string _CheckNum = "";
        /// <summary>
        /// 节点数量
        /// </summary>
        public string CheckNum
        {
            get { return _CheckNum; }
            set
            {
                _CheckNum = value;
                OnPropertyChanged("CheckNum");
            }
        }

        private string _VersionCurrent = "";
        /// <summary>
        /// 软件版本, such as "maya 2016" or "3dsMax 2014"
        /// </summary>
        public string VersionCurrent
        {
            get { return _VersionCurrent; }
            set
            {
                _VersionCurrent = value;
                OnPropertyChanged("VersionCurrent");
            }
        }

        private readonly ObservableCollection<VersionM> _Version = new ObservableCollection<VersionM>();
        public ObservableCollection<VersionM> Version
        {
            get { return _Version; }
        }

        private readonly ObservableCollection<PlugInM> _PlugIn = new ObservableCollection<PlugInM>();
        public ObservableCollection<PlugInM> PlugIn
        {
            get { return _PlugIn; }
        }

        private readonly ObservableCollection<SceneM> _Scene = new ObservableCollection<SceneM>();
        /// <summary>
        /// 摄像机
        /// </summary>
        public ObservableCollection<SceneM> Scene
        {
            get { return _Scene; }
        }

        private readonly ObservableCollection<renderLayersM> _RenderLayers = new ObservableCollection<renderLayersM>();
        /// <summary>
        /// 渲染层
        /// </summary>
        public ObservableCollection<renderLayersM> RenderLayers
        {
            get { return _RenderLayers; }
        }

        private FrameM _Frame = new FrameM();
        /// <summary>
        /// 帧范围
        /// </summary>
        public FrameM Frame
        {
            get { return _Frame; }
            set
            {
                _Frame = value;
                OnPropertyChanged("Frame");
            }
        }

        private string _FrameSpace = "";
        /// <summary>
        /// 帧间隔
        /// </summary>
        public string FrameSpace
        {
            get { return _FrameSpace; }
            set
            {
                _FrameSpace = value;
                OnPropertyChanged("FrameSpace");
            }
        }

        private string _With = "";
        /// <summary>
        /// 输出宽度
        /// </summary>
        public string With
        {
            get { return _With; }
            set
            {
                _With = value;
                OnPropertyChanged("With");
            }
        }

        private string _Hight = "";
        /// <summary>
        /// 输出高度
        /// </summary>
        public string Hight
        {
            get { return _Hight; }
            set
            {
                _Hight = value;
                OnPropertyChanged("Hight");
            }
        }

        private string _renderer = "";
        public string renderer
        {
            get { return _renderer; }
            set
            {
                _renderer = value;
                OnPropertyChanged("renderer");
            }
        }

        private string _outputType = "";
        /// <summary>
        /// 3ds Max 输出格式
        /// </summary>
        public string outputType
        {
            get { return _outputType; }
            set
            {
                _outputType = value;
                OnPropertyChanged("outputType");
            }
        }

        private string _VR_MissVRfile = "";
        /// <summary>
        /// "1" when the 3ds Max scene misses its photon files.
        /// </summary>
        public string VR_MissVRfile
        {
            get { return _VR_MissVRfile; }
            set
            {
                _VR_MissVRfile = value;
                OnPropertyChanged("VR_MissVRfile");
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
