using System.Windows;
using System.Windows.Input;

namespace RenderClient.Views
{
    /// <summary>
    /// 系统设置: software paths, cache and download folders, and the plugin environment.
    /// </summary>
    public partial class SysUserSet : Window
    {
        public SysUserSet()
        {
            InitializeComponent();
        }

        /// <summary>
        /// PluginSetting.SaveSetting stores the whole constValue.globalSetting, so the software paths
        /// and folders of the other two tabs are saved with it.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            string message = "";
            pluginSetting.SaveSetting(ref message);
            MessageBox.Show(message);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void gdHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
