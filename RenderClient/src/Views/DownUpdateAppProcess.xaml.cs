/*
 * Downloads an update archive for the client, unpacks it and copies its contents over the
 * application folder, showing progress in this window. A click starts an asynchronous WebClient
 * download, and its progress events drive UpdateProcess. On completion the bytes are written to
 * update.zip in updateFileDir. A thread-pool worker then unzips them into a temp subfolder and
 * copies that folder recursively into appDir. It then goes back to the UI thread to record the
 * server version and delete the temp folder, and finally loads AutoUpdater.exe from appDir by
 * reflection and calls its CheckUpdateStatus with the auto flag.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading;
using System.Reflection;
namespace RenderClient.Views
{
    /// <summary>
    /// 下载升级客户端界面
    /// </summary>
    public partial class DownUpdateAppProcess : Window
    {
        /// <summary>
        /// Folder that receives update.zip and its temp extraction subfolder; it must already
        /// exist, because the zip is written with FileMode.Create and that folder is not created
        /// here.
        /// </summary>
        string updateFileDir;

        /// <summary>
        /// Destination of the copied files, and the folder where UpdateAppVersion.txt is written
        /// and AutoUpdater.exe is loaded from.
        /// </summary>
        string appDir;

        string appName;

        /// <summary>
        /// Used both in the download URL path and in the prompt shown when the window loads.
        /// </summary>
        string appVersion;

        string desc;

        /// <summary>
        /// Passed unchanged to the updater's CheckUpdateStatus once copying succeeds.
        /// </summary>
        bool _auto;
       
        /// <summary>
        /// Set true from the worker thread only after extraction and copying succeed and the
        /// UI-thread finishing step has returned; a failed download or copy leaves it false.
        /// </summary>
        public bool IsComplete { get; set; }
        /// <summary>
        /// 下载升级客户端界面
        /// </summary>
        /// <param name="updateFileDir">更新的路径</param>
        /// <param name="appDir">程序的根目录</param>
        /// <param name="appName">程序的名称</param>
        /// <param name="appVersion">程序的版本</param>
        /// <param name="desc">描述更新的内容</param>
        /// <param name="auto">是否自动</param>
        string _serverVersion = string.Empty;
        /// <summary>
        /// A description equal to "null" in any letter case is treated as empty; any other text
        /// gets a heading line in front and is shown in txtDes, while the prompt naming the version
        /// is set when the window loads.
        /// </summary>
        public DownUpdateAppProcess(string updateFileDir, string appDir, string appName, string appVersion, string desc,string serverVersion, bool auto)
        {
            InitializeComponent();
            _serverVersion = serverVersion;
            this.updateFileDir = updateFileDir;
            this.appDir = appDir;
            this.appName = appName;
            this.appVersion = appVersion;
            if (desc.ToLower().Equals("null")) {
                this.desc = "";
            } else {
                this.desc = "更新内容如下:\r\n"+desc;
            }
            _auto = auto;
            txtDes.Text = this.desc;

            Loaded += (sl, el) =>
            {
                 this.txtProcess.Text = this.appName + "发现新的升级程序版本(" + this.appVersion + "),请您更新.";
            };
        }

        private void btn_start_Click_1(object sender, RoutedEventArgs e)
        {
            DownloadUpdateFile();
        }

        /// <summary>
        /// 开始更新
        /// </summary>
        public void DownloadUpdateFile()
        {
            try
            {
                // For example appVersion "2.1" requests RemoteUrl + "UpdateApp/2.1/update.zip", so
                // RemoteUrl must end with a separator.
                String url = constValue.RemoteUrl + "UpdateApp/" + appVersion + "/update.zip";
                WebClient client = new WebClient();
                // Handlers are attached before the download starts; when the download is started
                // from the UI thread, WebClient raises them on that thread, which lets
                // UpdateProcess and the completion handler touch controls directly.
                client.DownloadProgressChanged += (object sender, DownloadProgressChangedEventArgs e) =>
                {
                    this.UpdateProcess(e.BytesReceived, e.TotalBytesToReceive);
                };
                client.DownloadDataCompleted += new DownloadDataCompletedEventHandler(client_DownloadDataCompleted);
                // Returns at once; the catch only sees errors raised while starting, such as a
                // malformed URI, while transfer errors arrive later in e.Error.
                client.DownloadDataAsync(new System.Uri(url));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// On error the message is shown and nothing is written, and the button stays enabled so
        /// the download can be started again.
        /// </summary>
        void client_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            //1、保存并解压下载的文件
            //2、提示用更新完成
            if (e.Error != null)
            {
                MessageBox.Show("下载更新文件发生异常:" + e.Error.Message);
                return;
            }
            btn_start.Content = "已完成";
            btn_start.IsEnabled = false;

            //保存下载的文件
            string zipFilePath = Path.Combine(updateFileDir, "update.zip");
            byte[] bytes = e.Result;
            // Overwrites any earlier update.zip with the whole downloaded buffer before the worker
            // reads it.
            FileStream fs = new FileStream(zipFilePath, FileMode.Create);
            BinaryWriter bw = new BinaryWriter(fs);
            bw.Write(bytes);
            bw.Flush();
            bw.Close();

            // Extraction and copying run on a pool thread so the window stays responsive; every
            // control update from here goes through Dispatcher.Invoke, which blocks the worker
            // until the UI thread has applied it.
            ThreadPool.QueueUserWorkItem(s =>
            {
                Action action = () =>
                {
                    this.txtProcess.Text = "开始更新程序...";
                };
                this.Dispatcher.Invoke(action);

                //复制更新文件
                string tempDir = Path.Combine(updateFileDir, "temp");
                //复制文件
                if (!Directory.Exists(tempDir))
                {
                    Directory.CreateDirectory(tempDir);
                }
                try
                {
                    // UnZipFile and CopyDirectory both show their own message and rethrow, so any
                    // failure lands in the catch below, which reports it and returns before the
                    // version file is written or the updater runs.
                    UnZipFile(zipFilePath, tempDir);

                    // The delegate only wraps the call; invoking it runs the copy synchronously on
                    // this worker.
                    CopyFile copyFiles = new CopyFile(() =>
                    {
                        CopyDirectory(tempDir, appDir);
                    });
                    copyFiles();
                }
                catch (Exception ex)
                {
                    action = () =>
                    {
                        this.txtProcess.Text = "更新失败:" + ex.Message;
                    };
                    this.Dispatcher.Invoke(action);
                    return;
                }

                //提示更新完成
                action = () =>
                {
                    this.txtProcess.Text = "更新完成!";

                    // Overwrites the version file with the server version in the system default
                    // encoding; this is reached only after a successful copy.
                    using (StreamWriter writer = new StreamWriter(Path.Combine(appDir, "UpdateAppVersion.txt"), false, Encoding.Default))
                    {
                        writer.WriteLine(_serverVersion);
                    }
                    try
                    {
                        //删除临时文件
                        foreach (string dir in Directory.EnumerateDirectories(updateFileDir))
                        {
                            // Case-insensitive path match, so only the temp subfolder is removed;
                            // update.zip and any other folders under updateFileDir remain.
                            if (dir.ToLower().Equals(tempDir.ToLower()))
                            {
                                Directory.Delete(dir, true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("清除缓存发生异常" + ex.Message);
                    }
                };

                this.Dispatcher.Invoke(action);

                IsComplete = true;
                // Loads AutoUpdater.exe from appDir, creates Lorrario.AutoUpdater.Updater through
                // its public parameterless constructor and calls its public CheckUpdateStatus
                // method with the auto flag as the only argument.
                Action<bool> checkUpdateStatus = (bool value) =>
                {
                    Assembly assembly = Assembly.LoadFile(appDir + "\\AutoUpdater.exe");
                    Type type = assembly.GetType("Lorrario.AutoUpdater.Updater");

                    object instance = assembly.CreateInstance("Lorrario.AutoUpdater.Updater");
                    System.Reflection.MethodInfo methodInfo = type.GetMethod("CheckUpdateStatus");
                    methodInfo.Invoke(instance, new object[] { value });
                };
                checkUpdateStatus(_auto);
            });
        }

        /// <summary>
        /// Streams each zip entry into targetDir and recreates its subfolders; directory entries
        /// are skipped, as is any entry whose resolved full path does not start with targetDir plus
        /// a separator, so a name such as "..\x.dll" is not written.
        /// </summary>
        static void UnZipFile(string zipFilePath, string targetDir)
        {
            try
            {
                using (ZipInputStream inputStream = new ZipInputStream(File.OpenRead(zipFilePath)))
                {
                    ZipEntry entry;
                    while ((entry = inputStream.GetNextEntry()) != null)
                    {
                        //获取文件名,子目录保留在解压目录内
                        string fileName = Path.GetFullPath(Path.Combine(targetDir, entry.Name));
                        if (entry.IsDirectory || !fileName.StartsWith(Path.GetFullPath(targetDir) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                        {
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                        using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                        {
                            //每次读取的字节大小
                            int readCount = 2048;
                            byte[] buffer = new byte[2048];
                            while (true)
                            {
                                // Read returns data of the current entry only and 0 at its end, so
                                // this loop copies one entry in chunks of up to 2048 bytes.
                                if ((readCount = inputStream.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    fs.Write(buffer, 0, readCount);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Shows the error and rethrows so the caller reports the update as failed.
                System.Windows.Forms.MessageBox.Show("使用解压zip发生异常:" + ex.Message);
                throw;
            }
        }
        /// <summary>
        /// 更新进度条
        /// </summary>
        /// <param name="current">目前读取的进度</param>
        /// <param name="total">总的大小</param>
        public void UpdateProcess(long current, long total)
        {
            // For 512 of 2048 bytes the text becomes "25%" and the bar rectangle gets a quarter of
            // bProcess's width.
            string value = (int)(current * 100f / total) + "%";
            this.txtProcess.Text = value;
            this.rectProcess.Width = ((float)current / (float)total) * bProcess.ActualWidth;
        }

        /// <summary>
        /// 复制文件
        /// </summary>
        public void CopyDirectory(string sourceDirName, string destDirName)
        {
            try
            {
                if (!Directory.Exists(destDirName))
                {
                    Directory.CreateDirectory(destDirName);
                    File.SetAttributes(destDirName, File.GetAttributes(sourceDirName));
                }
                // Adds a trailing separator so file and folder names can be appended by plain
                // concatenation.
                if (destDirName[destDirName.Length - 1] != Path.DirectorySeparatorChar)
                {
                    destDirName = destDirName + Path.DirectorySeparatorChar;
                }
                string[] files = Directory.GetFiles(sourceDirName);
                foreach (string file in files)
                {
                    var tempFileName = Path.GetFileName(file);
                    File.Copy(file, destDirName + tempFileName, true);
                    File.SetAttributes(destDirName + Path.GetFileName(file), FileAttributes.Normal);
                }
                string[] dirs = Directory.GetDirectories(sourceDirName);
                foreach (string dir in dirs)
                {
                    CopyDirectory(dir, destDirName + Path.GetFileName(dir));
                }
            }
            catch (Exception ex)
            {
                // Each recursion level shows its own message and wraps the error again, so a
                // failure deep in the tree shows one message per level above it.
                MessageBox.Show("CopyDirectory " + ex.Message);
                throw new Exception("复制文件错误", ex);
            }
        }
        private delegate void CopyFile();

    }
}
