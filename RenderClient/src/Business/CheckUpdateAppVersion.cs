/*
 * Checks whether a newer version of an update helper is published remotely and, if so, downloads
 * its descriptor and opens a download dialog; otherwise it hands the update check to an
 * AutoUpdater.exe assembly loaded by reflection. CheckVersion seeds a local version file when it
 * is absent, downloads the server version text synchronously and compares the two as
 * System.Version values. When the server is newer, it fetches update.xml asynchronously, and the
 * completion handler fills _updateInfo and calls StartUpdateApp, which shows DownUpdateAppProcess
 * on the UI dispatcher. _serverVersion and _updateInfo are shared between CheckVersion, that
 * handler and StartUpdateApp, and errors are reported through message boxes.
 */
using System;
using System.Text;
using System.Windows.Controls;
using System.IO;
using RenderClient.Module;
using System.Net;
using System.Threading;
using RenderClient.Views;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
namespace RenderClient.Business
{
    public class CheckUpdateAppVersion
    {
        /// <summary>
        /// 下载文件是否执行完成
        /// </summary>
        private bool _IsComplete;

        public bool IsComplete
        {
            get { return _IsComplete; }
            set { _IsComplete = value; }
        }
        /// <summary>
        /// 是否自动执行
        /// </summary>
        private bool _Auto;
        public bool Auto
        {
            get { return _Auto; }
            set { _Auto = value; }
        }
        /***服务器端的版本号***/
        private string _serverVersion = string.Empty;

        /// <summary>
        /// Filled by the update.xml completion handler and then read by StartUpdateApp, which uses
        /// this field rather than its parameter.
        /// </summary>
        private model.UpdateInfo _updateInfo;
        /// <summary>
        /// The flag is passed to the updater's CheckUpdateStatus when the server version is not
        /// newer.
        /// </summary>
        public CheckUpdateAppVersion(bool auto)
        {
            _Auto = auto;
        }
        public void CheckVersion()
        {
            //下载文件
            try
            {
                //检查版本号的地址
                string serverVersionUrl = Path.Combine(constValue.RemoteUrl, "UpdateApp/Version.txt");
                //下载
                WebClient webClient = new WebClient();
                //本地版本号文件
                string localVersionPath = AppDomain.CurrentDomain.BaseDirectory;
                // The local version file sits in the application base directory, next to the
                // executable.
                localVersionPath = Path.Combine(localVersionPath, "UpdateAppVersion.txt");
                if (!File.Exists(localVersionPath))
                {
                    using (FileStream fs = new FileStream(localVersionPath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    {
                        using (StreamWriter sw = new StreamWriter(fs))
                        {
                            sw.WriteLine("1.0.0.1");
                            sw.Flush();
                        }
                    }
                }
                //下载服务器更新文件版本号文件
                byte[] versionBytes = webClient.DownloadData(serverVersionUrl);
                // The text is decoded with the system default code page, the same encoding used to
                // read the local file below.
                _serverVersion = Encoding.Default.GetString(versionBytes);
                string localVersion = string.Empty;
                using (StreamReader sr = new StreamReader(localVersionPath, Encoding.Default))
                {
                    localVersion = sr.ReadToEnd();
                }
                Version serVer = new Version(_serverVersion);
                Version locVer = new Version(localVersion);
                if (serVer > locVer)
                {
                    string updateFileUrl = Path.Combine(constValue.RemoteUrl, "UpdateApp/" + _serverVersion.Trim());
                    updateFileUrl = updateFileUrl + @"/update.xml";
                    WebClient updateXmlClient = new WebClient();
                    updateXmlClient.DownloadDataCompleted += (x, y) =>
                    {
                        try
                        {
                            // Reading y.Result throws when the download failed or was cancelled,
                            // and the catch below reports that error.
                            MemoryStream ms = new MemoryStream(y.Result);
                            XDocument xdoc;
                            // With DTD processing prohibited and no resolver, the descriptor
                            // cannot pull in external entities or DTDs.
                            using (XmlReader reader = XmlReader.Create(ms, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                            {
                                xdoc = XDocument.Load(reader);
                            }
                            _updateInfo = new model.UpdateInfo();
                            XElement root = xdoc.Element("UpdateInfo");
                            _updateInfo.AppName = root.Element("AppName").Value;
                            // A missing or empty AppVersion or RequiredMinVersion becomes null. A
                            // missing AppName or Desc element throws and is reported by the catch.
                            _updateInfo.AppVersion = root.Element("AppVersion") == null || string.IsNullOrEmpty(root.Element("AppVersion").Value) ? null : new Version(root.Element("AppVersion").Value);
                            _updateInfo.RequiredMinVersion = root.Element("RequiredMinVersion") == null || string.IsNullOrEmpty(root.Element("RequiredMinVersion").Value) ? null : new Version(root.Element("RequiredMinVersion").Value);
                            _updateInfo.Desc = root.Element("Desc").Value;
                            // MD5 gets a fresh random Guid, not a value read from the descriptor.
                            _updateInfo.MD5 = Guid.NewGuid();
                            _updateInfo.Auto = true;
                            ms.Close();
                            // This runs on the WebClient completion callback, so StartUpdateApp
                            // marshals its UI work onto the dispatcher.
                            this.StartUpdateApp(_updateInfo);
                        }
                        catch (Exception e)
                        {
                            System.Windows.MessageBox.Show("在下载更新APP的时候发异常,错误消息为:" + e.Message);
                        }
                    };
                    // The call returns at once, and the rest of the update flow continues in the
                    // completion handler above.
                    updateXmlClient.DownloadDataAsync(new Uri(updateFileUrl));
                    return;
                }
                else
                {
                    //通知类库执行升级检查
                    string updaterPath = System.IO.Path.Combine(System.Reflection.Assembly.GetEntryAssembly().Location.Substring(0,
                                        System.Reflection.Assembly.GetEntryAssembly().Location.LastIndexOf(System.IO.Path.DirectorySeparatorChar))) +
                                        @"\" + @"AutoUpdater.exe";
                    // Loads AutoUpdater.exe from the entry assembly's folder and invokes its
                    // CheckUpdateStatus method by name. If the file, type or method is missing,
                    // the exception is reported by the generic catch.
                    System.Reflection.Assembly updaterAssembly = System.Reflection.Assembly.LoadFile(updaterPath);
                    Type updaterType = updaterAssembly.GetType("Lorrario.AutoUpdater.Updater");
                    object updater = updaterAssembly.CreateInstance("Lorrario.AutoUpdater.Updater");
                    System.Reflection.MethodInfo method = updaterType.GetMethod("CheckUpdateStatus");
                    method.Invoke(updater, new object[] { this._Auto });
                }
                return;
            }
            catch (ThreadStateException e)
            {
                System.Windows.MessageBox.Show("在下载更新APP的时候发生线程错误,错误消息为:" + e.Message);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show("在下载更新APP的时候发异常,错误消息为:" + e.Message);
            }
        }
        /// <summary>
        /// 启动更新APP程序
        /// </summary>
        /// <param name="updateInfo"></param>
        private void StartUpdateApp(model.UpdateInfo updateInfo)
        {
            // This only guards against a null field; an empty UpdateInfo has no AppVersion, and
            // the ToString call below needs one.
            if (_updateInfo == null)
            {
                _updateInfo = new model.UpdateInfo();
            }
            //云控客户端的目录
            string appDir = System.IO.Path.Combine(System.Reflection.Assembly.GetEntryAssembly().Location.Substring(0,
                System.Reflection.Assembly.GetEntryAssembly().Location.LastIndexOf(System.IO.Path.DirectorySeparatorChar)));
            //检查本地版本目录中是否存在升级目录
            string updateFileDir = System.IO.Path.Combine(System.IO.Path.Combine(appDir.Substring(0, appDir.LastIndexOf(System.IO.Path.DirectorySeparatorChar)))
                                    , "UpdateApp");
            string appName = _updateInfo.AppName;
            string appVersion = _updateInfo.AppVersion.ToString();
            string desc = _updateInfo.Desc;
            // The update folder is a sibling of the application directory, so an application in
            // C:\Render\Client uses C:\Render\UpdateApp. The folder is created if it is absent.
            if (!System.IO.Directory.Exists(updateFileDir))
            {
                System.IO.Directory.CreateDirectory(updateFileDir);
            }
            try
            {
                // Dispatcher.Invoke runs the modal dialog on the UI thread and blocks this
                // callback until the dialog closes. Any exception from the dialog is swallowed.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    DownUpdateAppProcess down = new DownUpdateAppProcess(updateFileDir, appDir, appName, appVersion, desc, _serverVersion, true);
                    down.ShowDialog();
                }));
            }
            catch (Exception)
            {

            }
        }
    }
}
