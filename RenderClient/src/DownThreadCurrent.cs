/*
 * Runs one render-result download on its own background thread. The constructor binds the thread
 * to Threadrun, and either StartThread overload hands its argument to it. Threadrun treats that
 * argument as an EFDown and asks the server, through a downfile POST, for a split copy. It
 * downloads each numbered .gz part into a temporary folder, starting after the last part recorded
 * through ResultFileM, then joins the parts into the local file, copies it to a free name and
 * removes the parts. ThreadStart is a separate single-stream download that resumes with an HTTP
 * Range request.
 */
using RenderClient.com;
using RenderClient.Module;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;

namespace RenderClient
{
    /// <summary>
    /// 下载类
    /// </summary>
    public  class DownThreadCurrent
    {
        #region 属性
        /// <summary>
        /// Read size for ThreadStart, and the length of the arrays that Buffer hands to Threadrun's
        /// part downloads.
        /// </summary>
        private int bufferSize = 1024;
        private int readBytes = 1024 * 1000 * 100;

        /// <summary>
        /// byf数组
        /// </summary>
        byte[] Buffer
        {
            // Each get allocates a new array; a bufferSize of zero or below is first reset to
            // 102400, so the array is never empty.
            get { if (bufferSize <= 0) { bufferSize = 1024 * 100; } return new byte[bufferSize]; }
        }

        /// <summary>
        /// 线程对象
        /// </summary>   
        System.Threading.Thread _CurrentThread;
        public System.Threading.Thread CurrentThread
        {
            get { return _CurrentThread; }
            set { _CurrentThread = value; }
        }

        private CancellationTokenSource _tokenSource;
        public CancellationTokenSource tokenSource
        {
            get { return _tokenSource; }
            set { _tokenSource = value; }
        }

        /// <summary>
        /// 线程需要下载文件信息
        /// </summary>
        private EFDown fileinfo;

        public EFDown Fileinfo
        {
            get { return fileinfo; }
            set { fileinfo = value; }
        }

        /// <summary>
        /// 是否正在下载
        /// </summary>
        bool _isDownloading;
        public bool IsDownloading
        {
            get { return _isDownloading; }
            set { _isDownloading = value; }
        }

        /// <summary>
        /// 已经下载长度
        /// </summary>
        long _downloadBytes;
        public long DownloadBytes
        {
            get { return _downloadBytes; }
            set { _downloadBytes = value; }
        }


        /// <summary>
        /// 总长度
        /// </summary>
        long _totalBytes;
        public long TotalBytes
        {
            get { return _totalBytes; }
            set { _totalBytes = value; }
        }

        private void showmessage(object message)
        {
            // The cast throws InvalidCastException for any argument that is not an EFDown, before
            // anything is written.
            EFDown EF = (EFDown)message;
            Console.WriteLine(message);
        }
        /// <summary>
        /// 下载速度
        /// </summary>
        double _speed;

        /// <summary>
        /// 是否已经下载完成
        /// </summary>
        bool _isCompleted;
        public bool IsCompleted
        {
            get { return _isCompleted; }
            set { _isCompleted = value; }
        }

        /// <summary>
        /// 线程名称
        /// </summary>
        string _threadName;
        public string ThreadName
        {
            get { return _threadName; }
            set { _threadName = value; }
        }

        /// <summary>
        /// Reads the live state of the wrapped thread; a null CurrentThread makes this throw.
        /// </summary>
        public ThreadState ThreadState
        {
            get { return _CurrentThread.ThreadState; }
        
        }

        List<DownThreadCurrent> _ThreadCol = new List<DownThreadCurrent>();
        public List<DownThreadCurrent> ThreadCol
        {
            get { return _ThreadCol; }
            set { _ThreadCol = value; }
        }

        /// <summary>
        ///线程返回状态数量
        /// </summary>
        public int RunControl()
        {
            int count = 0;

            // Counts ThreadCol entries that are running; the Background flag of the threads is
            // left out of the comparison.
            foreach (var item in _ThreadCol)
            {
                // ThreadState is a flag set: a running background thread reports Background (4),
                // and masking that out leaves Running (0), so it counts. Background plus
                // WaitSleepJoin (4 | 32) masks to 32 and is not counted. An entry whose
                // CurrentThread is null makes the ThreadState read throw.
                if ((item.ThreadState & ~System.Threading.ThreadState.Background) == System.Threading.ThreadState.Running)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// 挂起当前线程
        /// </summary>
        public void SuspendThread()
        {
            // Thread.Suspend throws ThreadStateException when the thread has not started or has
            // ended; DownloadPoolManage.SuspendThread skips Stopped threads and catches the rest.
            if (_CurrentThread != null) { _CurrentThread.Suspend(); }
        }


        /// <summary>
        /// 恢复当前线程
        /// </summary>
        public void ResumeThread()
        {
            // Thread.Resume throws ThreadStateException unless the thread is suspended;
            // DownloadPoolManage.ResumeThread tests the Suspended flag before calling this.
            if (_CurrentThread != null) { _CurrentThread.Resume(); }
        }

        public void DeleteThread()
        {
            if (_CurrentThread != null) {
                // Abort raises ThreadAbortException inside the running Threadrun; the innermost
                // enclosing catch (Exception) block runs before the exception continues and ends
                // the thread.
                _CurrentThread.Abort();
                _CurrentThread.DisableComObjectEagerCleanup();
            }
        }

        /// <summary>
        /// 构造函数，初始化线程
        /// </summary>
        /// <param name="name"></param>
        public DownThreadCurrent(string name, EFDown ef)
        {
            _threadName = name;
            fileinfo = ef;
            // The thread is only created here; nothing runs until StartThread. As a background
            // thread it does not keep the process alive.
            _CurrentThread = new System.Threading.Thread(Threadrun);
            _CurrentThread.Name = _threadName;
            _CurrentThread.IsBackground = true;
            _tokenSource = new CancellationTokenSource();
        }


        /// <summary>
        /// 启动线程
        /// </summary>
        public void StartThread(model.ResultModel.ResultDataModel fi)
        {
            // Both overloads start the same thread running Threadrun. A Thread can be started only
            // once, so a second StartThread call on this object throws ThreadStateException.
            _CurrentThread.Start(fi);        
        }
        /// <summary>
        /// 启动线程
        /// </summary>
        public void StartThread(EFDown fi )
        {
            _CurrentThread.Start(fi); 
        }


        /// <summary>
        /// Downloads loadUrl into fileName inside the folder of localpath, appending to a partial
        /// file if one exists. Progress and totals go into the ResultDataModel, and the final state
        /// is stored through ResultDataLocalDBModel. The constructor does not bind the thread to
        /// this method.
        /// </summary>
        public void ThreadStart(object message)
        {

           
           
                model.ResultModel.ResultDataModel downloadFile = (model.ResultModel.ResultDataModel)message;
                long downloadLength = 0;//续传点
                System.IO.FileStream writeFileStream = null;//写入FileStream
                System.IO.Stream responseStream = null;//回应流信息
                   string saveDir = System.IO.Path.GetDirectoryName(downloadFile.localpath);//生成指定的任务文件夹 
                 //生成下载文件路径
                string writeFilePath = System.IO.Path.Combine(saveDir, downloadFile.fileName);
                string downloadUrl = downloadFile.loadUrl;
                model.ResultModel.ResultDataLocalDBModel locald = new model.ResultModel.ResultDataLocalDBModel();

                if (!System.IO.Directory.Exists(saveDir)) { System.IO.Directory.CreateDirectory(saveDir); }

                // An existing file is the resume point. OpenWrite starts at position 0, so seeking
                // by its Length from Current lands at the end. For a 5000-byte file the next write
                // goes at offset 5000, and the request below asks for bytes from 5000 on.
                if (new System.IO.FileInfo(writeFilePath).Exists)
                {
                    //如果已经存在开启续传
                    writeFileStream = System.IO.File.OpenWrite(writeFilePath);
                    downloadLength = writeFileStream.Length;
                   writeFileStream .Seek(downloadLength, System.IO.SeekOrigin.Current);
                }
                else
                {
                    // FileMode.Create here; the stream is opened before the try, so the finally
                    // below always has a non-null writeFileStream to close.
                    writeFileStream = new System.IO.FileStream(writeFilePath, System.IO.FileMode.Create);
                    downloadLength = 0;
                }

            try
            { 
                System.Net.HttpWebRequest httpWebRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(downloadUrl);

                if (downloadLength > 0)
                {
                    // AddRange(long) sends a Range header asking for everything from that offset
                    // to the end.
                    httpWebRequest.AddRange(downloadLength);
                    _downloadBytes = downloadLength;

                    downloadFile.curentline = downloadLength.ToString();
                }
                else
                {
                    _downloadBytes = 0;

                    downloadFile.curentline = "0";
                }

                // A ranged response's ContentLength covers only the remainder, so the bytes
                // already on disk are added back: 4000 local bytes plus a 6000-byte response gives
                // 10000.
                _totalBytes = httpWebRequest.GetResponse().ContentLength + _downloadBytes;
                downloadFile.totalLength = _totalBytes.ToString();

                responseStream = httpWebRequest.GetResponse().GetResponseStream();
                byte[] btArray = new byte[bufferSize];

                // The first read is counted before the loop; each later read, including the final
                // zero-length one, is added inside it.
                int contentSize = responseStream.Read(btArray, 0, bufferSize);

                _downloadBytes += contentSize;

                while (contentSize > 0)
                {
                    writeFileStream.Write(btArray, 0, contentSize);
                    contentSize = responseStream.Read(btArray, 0, bufferSize);

                    _downloadBytes += contentSize;

                    downloadFile.curentline = _downloadBytes.ToString ();
                    // Integer percentage of the whole file: 2500 of 10000 bytes gives 25%.
                    downloadFile.progress = (_downloadBytes * 100 / _totalBytes) + "%";
                }

                responseStream.Close();
                // Completion is decided by a text comparison of the two counters; DownEnd is
                // called either way with the total and the downloaded count.
                if (downloadFile.curentline == downloadFile.totalLength)
                {
                    downloadFile.statusValue = "2";
                    downloadFile.status = Context.ConvertStatus("2");
                    downloadFile.startBackground = Context.ConvertBackground("2");
                }

                locald.DownEnd(downloadFile,_totalBytes.ToString(), _downloadBytes.ToString());

            }
            catch (Exception ex)
            {
                // HttpWebRequest reports HTTP 416 with the code in the exception message. That
                // status answers a Range request whose start is at or past the end of the server's
                // file.
                if(ex.Message.Contains("416"))
                {
                    LogHelper.WriteLockLog("下载程序发生异常(416):" + ex.Message,true);
                    // The local copy already holds the whole file, so the download is complete.
                    downloadFile.statusValue = "2";
                    downloadFile.status = Context.ConvertStatus("2");
                    downloadFile.startBackground = Context.ConvertBackground("2");
                    locald.DownEnd(downloadFile, downloadLength.ToString(), downloadLength.ToString());
                    // The finally block still runs and closes the streams.
                    return;
                }
                     
                // Any other failure marks the file "0" and stores that state.
                downloadFile.statusValue = "0";
                downloadFile.status = Context.ConvertStatus("0");
                downloadFile.startBackground = Context.ConvertBackground("0");
                //开启网络异常标志模式
                locald.UpdateStatus( downloadFile, "0");
                Console.WriteLine(ex.Message);
             
            }
            finally
            {
                if (responseStream != null)
                    responseStream.Close();
                writeFileStream.Close();
            }

        }
       /// <summary>
       /// 异步下载
       /// </summary>
       /// <param name="message"></param>
        public void Threadrun(object message)
        {
            string baseUrl = "";
            try
            {
                var rf = (EFDown)message;
                LogHelper.WriteLockLog(string.Format("开始下载文件{0},开始时间[{1}]", rf.dfilename, System.DateTime.Now.ToLongTimeString()), !LogHelper.OpenLog);
                //把远程文件名封装到 ResultFileM -> LocalFileName
                string localpath = "";
                if (!string.IsNullOrEmpty(rf.dpath))
                { 
                    //创建文件写入的目录。
                    // A dpath ending in a backslash is a folder (created here when missing); the
                    // file name is then made from dfilename below.
                    if (!System.IO.Directory.Exists(rf.dpath) && !rf.dpath.EndsWith("\\"))
                    {
                        // dpath itself is the output file here, so only its parent folder is
                        // created.
                        localpath = rf.dpath;
                        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(rf.dpath));
                    }
                    else
                    {
                        System.IO.Directory.CreateDirectory(rf.dpath);
                        // When rf.start equals the literal checked here, dpath itself becomes
                        // localpath.
                        if (rf.start.Equals("完成"))
                        {
                            localpath = rf.dpath;
                        }
                        else
                        {
                            // Removing every .zip and appending one leaves exactly one trailing
                            // .zip: both report and report.zip become report.zip. The part file is
                            // then dpath followed directly by report.zip.tmp, so dpath must end
                            // with its separator.
                            rf.dfilename = rf.dfilename.Replace(".zip", "") + ".zip";
                            localpath = string.Format(rf.dpath + "{0}.tmp", rf.dfilename);
                        }
                    }
                }
                // With an empty localpath the FileInfo constructor throws ArgumentException, which
                // lands in the outer catch.
                System.IO.FileInfo localFile = new System.IO.FileInfo(localpath);

                ResultFileM resultFile = new ResultFileM();
                resultFile.filename = rf.dfilename;
                resultFile.dpath = localpath;
                resultFile.job_id = rf.job_id;
                resultFile.begin = rf.begin;

                HttpRequest httpRequest = new HttpRequest();

                var urlSegments = rf.dDownloadUrl.Split('/').Where(a => !string.IsNullOrEmpty(a)).ToArray();
                string taskId = "";
                string zipFileFrom = "";
                string path = string.Empty;//各个操作系统的路径基础
                bool pluginsFound = false;//插件找到标记
                string parentPath = string.Empty;
                if (urlSegments.Length > 0)
                {
                    // Counts slashes from the first occurrence of output onward. For
                    // output/T1/scene.zip there are two, so the task id is the second-to-last
                    // segment, T1. With one slash or fewer the third-to-last segment is taken. A
                    // URL without output makes IndexOf return -1 and Remove throw.
                    if (System.Text.RegularExpressions.Regex.Matches(rf.dDownloadUrl.Remove(0, rf.dDownloadUrl.IndexOf("output")), "/").Count > 1)
                    {
                        taskId = urlSegments[urlSegments.Length - 2];
                        pluginsFound = false;
                    }
                    else
                    {
                        taskId = urlSegments[urlSegments.Length - 3];
                        pluginsFound = false;
                    }
                    // Skips output plus the slash after it (7 characters), then everything up to
                    // the next slash: output/T1/scene.zip gives T1/scene.zip and then zipFileFrom
                    // scene.zip.
                    var afterOutput = rf.dDownloadUrl.Remove(0, rf.dDownloadUrl.IndexOf("output") + 7);
                    zipFileFrom = afterOutput.Remove(0, afterOutput.IndexOf("/") + 1);
                }
                // Keeps everything through the first slash after the double slash: scheme, host
                // and port plus a trailing slash, to which the downfile and output paths are
                // appended.
                baseUrl = rf.dDownloadUrl.Substring(0, rf.dDownloadUrl.IndexOf('/', rf.dDownloadUrl.IndexOf("//") + 2) + 1);
                path = System.IO.Path.GetDirectoryName(rf.dDownloadUrl);
                path = string.Empty;
                // Names the downSplit folder under the task id, e.g. T1/downSplit; the part URLs
                // below read from a folder of the same form.
                string zipFileTo = taskId + constValue.downSplit2;


                var dict = new System.Collections.Specialized.NameValueCollection
                {
                    {"userId",constValue.usrm.LIST.People.id},
                    {"zipFileFrom",zipFileFrom},
                    {"zipFileTo",zipFileTo}
                };

                // An empty reply is treated as a failed connection; otherwise the reply is read as
                // colon-separated text.
                string result = httpRequest.PostMessage(baseUrl + "downfile",dict);

                if (!string.IsNullOrEmpty(result))
                {
                    //fileSum加倍
                    var replyParts = result.Split(':');
                    // The piece after the first colon is the part count: ok:12 stores 12 in
                    // lenFile and saves it through DownloadTask. A reply without a colon stores
                    // nothing, and the table read below decides the count.
                    if (replyParts.Length > 1) { resultFile.lenFile = replyParts[1];resultFile.DownloadTask(resultFile); }
                    
                }
                else
                {
                    // The task state is set to "0" before the message box, and nothing is
                    // downloaded.
                    resultFile.UpdateStart(resultFile ,"0");
                    System.Windows.MessageBox.Show("服务器连接失败！");
                    return;
                }

                // The stored row holds the last finished part and the part count, so a rerun
                // resumes after it: currentfile 3 with lenFile 5 fetches parts 4 and 5. Without a
                // row lenFile stays 0 and the loop runs zero times; an empty currentfile starts at
                // part 1.
                var dtreq = resultFile.SelectDownloadTask(resultFile.job_id, resultFile.begin);
               
                string currentfile = "1";
                //最大文件个数

                string lenFile = "0";
                if (dtreq.Rows.Count > 0)
                {
                    string count = Convert.ToString(dtreq.Rows[0]["currentfile"]);
                    if (!string.IsNullOrEmpty(count))
                    {
                        currentfile = Convert.ToString(Convert.ToInt32(count) + 1);
                    }
                    
                    lenFile = Convert.ToString(dtreq.Rows[0]["lenFile"]);
                }

                // i only bounds the loop. The URL and file name come from currentfile, which
                // advances with i at the end of each finished part.
                for (int i = Convert.ToInt32(currentfile); i <= Convert.ToInt32(lenFile); i++)
                {
                    // For part 4 of task T1 this is baseUrl followed by output/T1/downSplit/4.gz.
                    string url = baseUrl + "output/" + taskId + constValue.downSplitf + "/" + currentfile + ".gz";
                    try
                    {
                        System.Net.HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                        // The timeout is seven seconds to get the response; a timeout throws into
                        // the catch below, which ends the whole download.
                        request.Timeout = 7000;
                        HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                        if (response != null)
                        {
                            byte[] buffer = Buffer;
                            using (var stream = response.GetResponseStream())
                            {
                                int len = stream.Read(buffer, 0, buffer.Length);
                                string partPath = "";
                                // parentPath is still empty here, so parts go to
                                // TempPath\Download\ plus the task id.
                                if (parentPath.Equals("output_pre"))
                                {
                                    partPath = AppDomain.CurrentDomain.BaseDirectory + constValue.pypath + "\\" + constValue.localhostprDown + taskId;
                                }
                                else
                                {
                                    //路径地址 C:/Temporary/Download/...任务号
                                    partPath = constValue.TempPath + "\\Download\\" + taskId;

                                }
                                if (!System.IO.Directory.Exists(partPath))
                                {
                                    System.IO.Directory.CreateDirectory(partPath);
                                }
                                // Part numbers are left-padded to PadLeftFile digits (10): part 4
                                // becomes 0000000004.gz, so names compare alphabetically in
                                // numeric order.
                                partPath = partPath + "\\" + currentfile.PadLeft(constValue.PadLeftFile, '0') + ".gz";
                                using (System.IO.FileStream partStream = new System.IO.FileStream(partPath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite))
                                {
                                    while (len > 0)
                                    {
                                        partStream.Write(buffer, 0, len);
                                        len = stream.Read(buffer, 0, buffer.Length);
                                    }
                                    //关闭文件流
                                    partStream.Close();
                                }
                            }
                        }

                        // The part is recorded with state "1" only after it is written, so a rerun
                        // resumes after it.
                        resultFile.curentline = currentfile; 
                        resultFile.CurrentTask(resultFile, "1");
                        currentfile = Convert.ToString(Convert.ToInt32(currentfile) + 1);

                    }
                    catch (Exception)
                    {
                          // Any failure sets state "0" and ends the thread; parts already written
                          // stay on disk and in the table.
                          resultFile.UpdateStart(resultFile, "0");
                        System.Windows.MessageBox.Show("服务器连接失败，请重新下载。");
                        return;
                    }
                }
                try
                {
                    string partDir = "";
                    if (parentPath.Equals("output_pre"))
                    {
                        if (pluginsFound)
                        {
                            partDir = AppDomain.CurrentDomain.BaseDirectory + constValue.pypath + constValue.localhostDown + taskId + "\\" + zipFileFrom;
                        }
                        else
                        {
                            partDir = AppDomain.CurrentDomain.BaseDirectory + constValue.pypath + "\\" + constValue.localhostprDown + taskId;
                        }
                    }
                    else
                    {
                        //路径地址 C:/Temporary/Download/...任务号
                        partDir = constValue.TempPath + "\\Download\\" + taskId;
                    }

                    System.IO.DirectoryInfo partFolder = new System.IO.DirectoryInfo(partDir);
                    // Every file in the part folder, in the order GetFiles returns them, is passed
                    // to CombineFile to be joined into localpath.
                    string[] partPaths = new string[partFolder.GetFiles().Length];
                    int i = 0;
                    foreach (System.IO.FileInfo part in partFolder.GetFiles())
                    {
                        partPaths[i] = part.FullName;
                        i++;
                    }
                    ComMethods com = new ComMethods();
                    com.CombineFile(partPaths, localpath);

                    System.IO.FileInfo ff = new System.IO.FileInfo(localpath);

                    string targetPath = "";
                    // Drops the last four characters, the .tmp suffix: scene.zip.tmp becomes
                    // scene.zip.
                    if (parentPath.Equals("output_pre")) { targetPath = localpath.Substring(0, localpath.Length - 4) + ".zip"; }
                    else { targetPath = localpath.Substring(0, localpath.Length - 4); }
                    // An existing file is not overwritten. A free name is chosen, the .tmp file is
                    // copied there, and then the .tmp file is deleted.
                    string savePath = GetValidFilePath(targetPath);
                    System.IO.File.Copy(localpath, savePath, true);
                    System.IO.File.Delete(localpath);
                    // The task is marked finished before the part folder is emptied. DeleteFile
                    // removes the parts but leaves the folder itself.
                    resultFile.DownEnd(resultFile) ;

                    if (System.IO.Directory.Exists(partDir))
                    {
                        DirFile.DeleteFile(partDir, true);
                    }

                }
                catch (Exception) {
                       // A failure while joining or copying sets state "0"; the parts stay for the
                       // next attempt.
                       resultFile.UpdateStart(resultFile, "0");
                    System.Windows.MessageBox.Show("服务器连接失败！");
                    return;
                }
            }
            catch (Exception ex) {
                // Exceptions raised outside the inner handlers, such as from path or URL parsing,
                // are logged and shown in a message box.
                LogHelper.WriteLockLog("下载线程操作发生异常: " + ex.Message, true);
                System.Windows.MessageBox.Show("发生异常信息: " + ex.Message); }

          
        }


        /// <summary>
        /// Returns the trimmed path when no file exists there. Otherwise it tries name(1).ext,
        /// name(2).ext and so on until one is free: with scene.zip and scene(1).zip present it
        /// returns scene(2).zip.
        /// </summary>
        private string GetValidFilePath(string filepath , int Recursive=0)
        {
   
           String validPath = filepath.Trim();
            if (System.IO.File.Exists(filepath))
            {
                string prpath = System.IO.Path.GetDirectoryName(filepath);
                string filename = System.IO.Path.GetFileNameWithoutExtension(filepath);
                string filetype = System.IO.Path.GetExtension(filepath);
                int i = 1;
                do
                {
                    string newname = string.Format("{0}({1}){2}", filename, i, filetype);
                    validPath = System.IO.Path.Combine(prpath, newname);
                    i++;
                }
                while (System.IO.File.Exists(validPath));
            }
            return validPath;
        }

        /// <summary>
        /// 下载速度
        /// </summary>
        public double Speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        /// <summary>
        /// 线程完成退出
        /// </summary>
        public void Complete()
        {
            // Only flips state fields; the thread itself is not touched.
            IsCompleted = true;
            IsDownloading = false;
            Speed = 0;
        }

        #endregion
    }
}
