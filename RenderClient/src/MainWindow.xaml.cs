using model.APi;
using RenderClient.com;
using RenderClient.Module;
using RenderClient.Views;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace RenderClient
{
    /// <summary>
    /// 主界面: the title bar, the balance and the four pages, each page made once.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            this.StateChanged += titleBar.Window_StateChanged;
            tabScenariosAnalysis.Content = new ScenariosAnalysis();
            tabFileUpload.Content = new FileUpload(0);
            tabTaskManage.Content = new TaskManage();
            tabResultDownLoad.Content = new ResultDownLoad();
        }

        /// <summary>
        /// The scripts, the plugin lists and the balance are fetched off the UI thread.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(DownloadScripts);
            Task.Factory.StartNew(GetServerPlugins);
            Task.Factory.StartNew(ShowBalance);
        }

        /// <summary>
        /// 下载分析脚本 into the temp folder. IsDownload = 1 lets the scene analysis start; it stays
        /// 0 when a download fails.
        /// </summary>
        private void DownloadScripts()
        {
            try
            {
                string maxPath = Path.Combine(Path.GetTempPath(), constValue.maxms);
                string mayaPath = Path.Combine(Path.GetTempPath(), "getFiles.mel");
                using (WebClient wc = new WebClient())
                {
                    wc.DownloadFile(constValue.Script_Max, maxPath);
                    wc.DownloadFile(constValue.Script_maya, mayaPath);
                }
                constValue._Max_filePath = maxPath;
                constValue._Maya_filePath = mayaPath;
                constValue.IsDownload = 1;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLockLog("下载分析脚本发生异常: " + ex.Message, true);
            }
        }

        /// <summary>
        /// 服务器插件列表 (DedLine + jsonFile) into constValue.serverPlugins and constValue.pjm.
        /// </summary>
        private void GetServerPlugins()
        {
            HttpRequest req = new HttpRequest();
            ComMethods.LoadServerPlugins(req.GetQueryList(constValue.DedLine + constValue.jsonFile, RestSharp.Method.GET, "", UserMcs.token, UserMcs.userId));
        }

        /// <summary>
        /// 账户余额; nothing is shown when it cannot be read.
        /// </summary>
        private void ShowBalance()
        {
            ByUserIdRM info = new Billing().GetByUserId();
            if (info == null)
            {
                return;
            }
            this.Dispatcher.Invoke(new Action(() =>
            {
                tbkBalance.Text = string.Format("账户余额：{0}    量子币：{1}", info.data.balance, info.data.quantumcoinsBalance);
            }));
        }

        private void btnCharge_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(constValue.Charge);
        }

        private void titleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
