/*
 * Lets the user pick the temp folder and the download folder through a Windows Forms folder
 * dialog. Each choice is kept in two places: the shared constValue.globalSetting object that the
 * view binds to, and the matching constValue path field.
 */
#region using



using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using UserControl = System.Windows.Controls.UserControl;

#endregion

namespace RenderClient.Control
{
    public partial class FolderSetting : UserControl
    {
        #region MyRegion

        public FolderSetting()
        {
            this.InitializeComponent();
            // The DataContext is set to the shared settings object first, and then the current
            // constValue paths are copied into it, so the bound fields open showing the paths
            // already in use.
            this.DataContext = constValue.globalSetting ;
            constValue.globalSetting.TempPath = constValue.TempPath;
            constValue.globalSetting.DownloadPath = constValue.DownloadPath;
        }

        #endregion

        #region MyRegion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string path = constValue.globalSetting.TempPath;
            // The path is passed by ref. If the dialog is cancelled it comes back unchanged, so
            // the two assignments below just write the old value again.
            SelectFolder(ref path);
            constValue.globalSetting.TempPath = path;
            constValue.TempPath = path;

        }

        #endregion

        #region MyRegion

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            string path = constValue.globalSetting.DownloadPath;
            SelectFolder(ref path);
            constValue.globalSetting.DownloadPath = path;
            constValue.DownloadPath = path;
        }

        #endregion

        #region MyRegion

        /// <summary>
        /// 选择缓存安装路径
        /// </summary>
        private void SelectFolder(ref string path)
        {
            // On cancel, path keeps the folder that the button passed in.
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = "请选择文件路径";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only an OK result replaces the caller's path.
                path = dialog.SelectedPath;
            }

        }

        #endregion
    }
}
