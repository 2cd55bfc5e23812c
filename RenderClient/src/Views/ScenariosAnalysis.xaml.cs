/*
 * Lets the user queue scene files (.ma, .mb, .max, or zip archives holding them) for analysis,
 * lists the analysis rows, and submits finished rows as tasks that are then uploaded. A picked or
 * dropped file goes through FileAnalysisZip or FileAnalysis, which stage a copy under
 * constValue.TempPath\Upload and record a parameter Hashtable through
 * ScenariosAnalysisBu.LogSetting on the UI thread. A shared five-second timer re-queues the
 * records that a "-2" query returns, then reloads all rows and merges them into olist by filename
 * plus begin. Submitting checked, finished rows runs on a BackgroundWorker that zips each scene
 * with an external program, submits it and starts its upload. The skip path records a zip directly
 * and uploads it on the thread pool. Handlers that open modal dialogs or start the submit stop the
 * timer and restart it in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using System.Diagnostics;
using RenderClient.Module;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using System.IO.Compression;
using System.Web;
using System.ComponentModel;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using RenderClient.com;
using System.Timers;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace RenderClient.Views
{
    /// <summary>
    /// ScenariosAnalysis.xaml 的交互逻辑
    /// </summary>
    public partial class ScenariosAnalysis : System.Windows.Controls.UserControl
    {
        private static Object mylock = new Object();
        /// <summary>
        /// Rows shown in dataGridTop. The timer and Tblnodetag_Rush merge reloads into this
        /// collection in place, matching rows on filename plus begin, so the grid keeps the same
        /// row objects.
        /// </summary>
        public ObservableCollection<FileM> olist;
        /// <summary>
        /// Shared analysis model: the page's DataContext, filled by SelectDbLog for the selected
        /// row and handed to LogSetting and to the WCkjg dialogs.
        /// </summary>
        public ScenariosAnalysisM Scenariosdata = new ScenariosAnalysisM();
        private ScenariosAnalysisBu sabu = new ScenariosAnalysisBu();
        ComMethods cmds = new ComMethods();

        /// <summary>
        /// Reentrancy flag for OnTimedEvent: 1 while a tick runs, set and cleared with
        /// Interlocked.Exchange, so a tick that overlaps a running one returns at once instead of
        /// running twice.
        /// </summary>
        private int inTimer = 0;//防止线程间冲突
        public System.Threading.Timer threadTimer;

        /// <summary>
        /// Routed command attached to the SelectCj button in InitCmd; its handlers come from the
        /// binding that ScenariosAnalysisCommand.InitCmd builds for it.
        /// </summary>
        RoutedCommand newCmd = new RoutedCommand("NewTS", typeof(ScenariosAnalysis));

        /// <summary>
        /// Delegate shape used to marshal a parameter Hashtable onto the UI thread; FileAnalysis
        /// invokes Threadrun through it.
        /// </summary>
        private delegate void AddAStudentEvent(Hashtable ht);

        /// <summary>
        /// Builds the UI, wires the node-tag refresh event, the command binding and the row
        /// binding, then hooks OnTimedEvent to the shared constValue timer and starts it at 5000
        /// ms. The timer is started last, after InitData has loaded the olist that OnTimedEvent
        /// merges into.
        /// </summary>
        public ScenariosAnalysis()
        {
            InitializeComponent();
            if (this.Scenariosdata == null)
            {
                this.Scenariosdata = new ScenariosAnalysisM();
            }
            if (this.sabu == null)
            {
                this.sabu = new ScenariosAnalysisBu();
            }
            if (this.cmds == null)
            {
                this.cmds = new ComMethods();
            }
            // olist has no field initializer; this empty collection is replaced by InitData right
            // after.
            if (this.olist == null)
            {
                this.olist = new ObservableCollection<FileM>();
            }
            // tblnodetag raises Rush with a tag; the handler ignores the tag and reloads all rows.
            tblnodetag.Rush += Tblnodetag_Rush;
            InitCmd();
            InitData();
            // The timer lives in constValue, so it is shared beyond this page; the handlers below
            // stop it around modal dialogs and background submits and restart it in finally
            // blocks.
            constValue.aTimerScenariosAnalysis.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedEvent);
            constValue.aTimerScenariosAnalysis.Interval = 5000; //设置间隔时间为5秒
            constValue.aTimerScenariosAnalysis.Start();
        }

        /// <summary>
        /// Loads the rows once and binds dataGridTop one-way to that collection instance. The
        /// binding holds the instance, not the field, so code that later assigns a new collection
        /// to olist sets ItemsSource itself.
        /// </summary>
        private void InitData()
        {
            //初始化数据列表
            this.olist = sabu.ReLoadFileStart();

            Binding binding = new Binding();
            binding.Source = this.olist;
            binding.Mode = BindingMode.OneWay;
            this.dataGridTop.SetBinding(DataGrid.ItemsSourceProperty, binding);
            this.DataContext = Scenariosdata;
        }

        /// <summary>
        /// Reloads the rows on a node-tag change. Because olist is emptied first, no row matches in
        /// the merge below, so every reloaded item is inserted at index 0 and the grid shows the
        /// reload in reverse order. For example, a reload of [A, B, C] ends as [C, B, A].
        /// </summary>
        private void Tblnodetag_Rush(string tag)
        {
            this.olist.Clear();
            ObservableCollection<FileM> returnList = sabu.ReLoadFileStart();
            // The merge is posted to the grid's dispatcher because olist is bound to the grid and
            // raises its change events to it.
            dataGridTop.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (FileM item in returnList)
                {
                    bool isHas = false;
                    for (int i = 0; i < olist.Count; i++)
                    {
                        FileM existing = olist[i];
                        // Rows are matched on filename plus begin, so the same file analysed at
                        // two begin times gives two rows. A match is updated field by field,
                        // keeping the row object the grid already shows.
                        if (existing.filename.Equals(item.filename) && existing.begin.Equals(item.begin))
                        {
                            existing.start = item.start;
                            existing.startBackground = item.startBackground;
                            existing.begin = item.begin;
                            existing.end = item.end;
                            existing.unfilelist = item.unfilelist;
                            existing.fxfile = item.fxfile;
                            isHas = true;
                            break;
                        }
                    }
                    if (!isHas)
                    {
                        // An unmatched row goes to the front, so new rows appear at the top of the
                        // grid.
                        olist.Insert(0, item);
                    }
                }
            }), new object[0]);
        }

        #region 定时器执行方法
        /// <summary>
        /// Timer tick, which may run off the UI thread. Under the inTimer guard it first re-queues
        /// every record that ScenariosAnalysisFileM.Select("-2", 1) returns. It then reloads all
        /// rows and merges them into olist as Tblnodetag_Rush does, but without clearing first, so
        /// matched rows are updated in place and only new ones are inserted.
        /// </summary>
        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            // Exchange returns the old value. A result of 0 means this tick took the flag; 1 means
            // an earlier tick still holds it, and this one does nothing.
            if (Interlocked.Exchange(ref inTimer, 1) == 0)
            {
                List<FileM> list = new ScenariosAnalysisFileM().Select("-2", 1);
                foreach (FileM file in list)
                {
                    // Each such record is deleted and then analysed again from its fxfile under
                    // its filename as a plain type 0 analysis with an empty FileM. It therefore
                    // gets a new stamp folder and the empty FileM's begin value.
                    ScenariosAnalysisBu sb = new ScenariosAnalysisBu();
                    sb.DeleteFile(file);
                    FileAnalysis(file.fxfile, file.filename, 0, "", "", new FileM());
                }
                ObservableCollection<FileM> returnList = sabu.ReLoadFileStart();
                // The merge is only queued here. The flag is released once it is queued, so the
                // next tick can start while this merge still waits on the UI thread.
                dataGridTop.Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (FileM item in returnList)
                    {
                        bool isHas = false;
                        for (int i = 0; i < olist.Count; i++)
                        {
                            FileM existing = olist[i];
                            if (existing.filename.Equals(item.filename) && existing.begin.Equals(item.begin))
                            {
                                existing.start = item.start;
                                existing.startBackground = item.startBackground;
                                existing.begin = item.begin;
                                existing.end = item.end;
                                existing.unfilelist = item.unfilelist;
                                existing.fxfile = item.fxfile;
                                isHas = true;
                                break;
                            }
                        }
                        if (!isHas)
                        {
                            olist.Insert(0, item);
                        }
                    }
                }), new object[0]);
                //访问线程资源
                System.Threading.Interlocked.Exchange(ref this.inTimer, 0);
            }
        }

        #endregion


        #region 命令list


        /// <summary>
        /// Adds the binding built for newCmd to this control's CommandBindings and points SelectCj
        /// at newCmd, so the button's enabled state follows that binding's CanExecute.
        /// </summary>
        private void InitCmd()
        {
            //所有命令源
            CommandEv.ScenariosAnalysisCommand scenariosAnalysisCommand = new CommandEv.ScenariosAnalysisCommand();
            //添加命令执行处理
            this.CommandBindings.Add(scenariosAnalysisCommand.InitCmd(newCmd));
            //工具栏
            SelectCj.Command = this.newCmd;
        }

        // 通知 commandBinding 是否能够进入Execute方法
        private void CanExecute1(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command may run in any state.
            e.CanExecute = true;
        }
        // 命令确切执行的代码
        private void Executed1(object sender, ExecutedRoutedEventArgs e)
        {
        }

        #endregion


        #region 触发事件list


        /// <summary>
        /// Starts analysis of one picked scene file. Two guards come first. While
        /// constValue.IsDownload is 0 the required plugins are still downloading. Only one analysis
        /// may run at a time, judged by any row whose start is "分析中" or by
        /// ComMethods.ExistAnalysis.
        /// </summary>
        private void SelectCj_Click(object sender, RoutedEventArgs e)
        {
            if (constValue.IsDownload == 0)
            {
                ShowMessageCurrent("正在下载场景分析所需的插件，请稍等。。。");
                return;
            }
            FileM m_filem = olist.ToList().FirstOrDefault(item => item.start == "分析中");
            if (m_filem != null || ComMethods.ExistAnalysis)
            {
                ShowMessageCurrent("当前有正在分析的场景文件！");
                return;
            }
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = "E:\\work\\test";
            dialog.Filter = "ma mb max文件|*.ma;*.mb;*.max";
            dialog.FilterIndex = 2;
            // RestoreDirectory puts the process's current directory back after the dialog closes,
            // so browsing does not move relative paths used elsewhere.
            dialog.RestoreDirectory = true;

            ScenariosAnalysisBu sb = new ScenariosAnalysisBu();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string strFileName = dialog.FileName;

                string strSafeFileName = dialog.SafeFileName;
                // The extension test is case-sensitive. ".zip" goes to FileAnalysisZip; anything
                // else, ".ZIP" included, goes to FileAnalysis as a plain file.
                if (System.IO.Path.GetExtension(strSafeFileName).Equals(".zip"))
                {
                    FileAnalysisZip(strFileName, strSafeFileName, 0, "");
                }
                else
                {
                    // A fresh FileM is passed because FileAnalysis reads fm.begin for plain files.
                    FileAnalysis(strFileName, strSafeFileName, 0, "","",new FileM());
                }
            }
        }

        /// <summary>
        /// Depth-first, pre-order walk: each subdirectory's full path is added before its own
        /// subdirectories, and strBaseDir itself is not added. For root with root\a\b and root\c
        /// the list is root\a, root\a\b, root\c, in the order GetDirectories returns them.
        /// </summary>
        public void GetAllDirList(string strBaseDir, ArrayList al)
        {
            DirectoryInfo dir = new DirectoryInfo(strBaseDir);
            DirectoryInfo[] subDir = dir.GetDirectories();
            for (int i = 0; i < subDir .Length; i++)
            {
                al.Add(subDir[i].FullName);
                GetAllDirList(subDir[i].FullName, al);
            }
        }

        /// <summary>
        /// zip包文件分析
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="strSafeFileName"></param>
        /// <param name="type"></param>
        /// <param name="zipFile"></param>
        private void FileAnalysisZip(string strFileName, string strSafeFileName, int type, string zipFile)
        {
            //创建存放文件的临时目录
            string uploadpath = constValue.TempPath + "\\Upload\\" + strSafeFileName;
            // The staging folder is TempPath\Upload\<zip name>. An earlier extraction of a zip
            // with the same name is deleted first, so old files do not mix with the new ones.
            if (Directory.Exists(uploadpath))
            {
                DirFile.DeleteFile(uploadpath, true);
            }
            if (!Directory.Exists(uploadpath))
            {
                Directory.CreateDirectory(uploadpath);
            }

            // An empty filter extracts every entry and keeps the archive's folder layout.
            FastZip fz = new FastZip();
            fz.ExtractZip(strFileName, uploadpath, "");
            ArrayList dirList = new ArrayList();
            // Subfolders come in pre-order, so a parent is handled before its children. Handling a
            // parent moves every file below it into the root and then deletes the parent with all
            // its children. Their later entries no longer exist and the check below skips them.
            // For example, root\a\b\x.ma becomes root\x.ma while root\a is handled.
            GetAllDirList(uploadpath, dirList);
            foreach (var item in dirList)
            {
                if (!Directory.Exists(Convert.ToString(item)))
                {
                    continue;
                }
                string[] fileList = Directory.GetFiles(Convert.ToString(item), "*", SearchOption.AllDirectories);
                foreach (string s in fileList)
                {
                    string fileName = Path.GetFileName(s);
                    // Every file is flattened into the extraction root. Of two files with the
                    // same name in different folders the first is kept, and the other goes with
                    // its folder.
                    string newPath = uploadpath + "\\" + fileName;
                    if (!File.Exists(newPath))
                    {
                        File.Move(s, newPath);
                    }
                }
                if (Directory.Exists(Convert.ToString(item)))
                {
                    DirFile.DeleteFile(Convert.ToString(item), true);
                }
            }
            // After flattening, only uploadpath's own files remain, so the first match is the
            // first scene file listed there.
            string[] extractedFiles = Directory.GetFiles(uploadpath, "*", SearchOption.AllDirectories);
            string sceneFile = "";
            foreach (var fileName in extractedFiles)
            {
                string filetype = Path.GetExtension(fileName);
                // Only .ma and .mb are looked for, and the comparison is case-sensitive. If
                // nothing matches, sceneFile stays empty and no analysis is started.
                if (filetype.Equals(".ma") || filetype.Equals(".mb"))
                {
                    sceneFile = fileName;
                    break;
                }
            }
            if (string.IsNullOrEmpty(sceneFile))
            {
                ShowMessageCurrent("压缩包中没有ma/mb场景文件！");
                return;
            }

            string sceneName = Path.GetFileName(sceneFile);
            // Analysed as type 1: the extracted scene is the source, the zip's file name becomes
            // fileName and its full path becomes zipFrom. fm is null, so begin is stored as null.
            FileAnalysis(sceneFile, sceneName, 1, strSafeFileName,strFileName, null);
        }

        /// <summary>
        /// 文件分析
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="strSafeFileName"></param>
        private void FileAnalysis(string strFileName, string strSafeFileName, int type, string zipFile,string zipFrom,FileM fm)
        {
            // Builds the parameter table for one analysis and records it through Threadrun. type 1
            // is a scene extracted from a zip and type 0 is a plain file. For type 0, fm must not
            // be null, because fm.begin is read.
            String strPyPath = AppDomain.CurrentDomain.BaseDirectory;
            String strShellPath = AppDomain.CurrentDomain.BaseDirectory + constValue.pypath + "\\";

            //获取文件后缀
            string m_FileName = strFileName;
            string hzm_FileName = Path.GetExtension(m_FileName);
            string m_SafeFileName = strSafeFileName;
            // Paths are derived by string replacement. For strFileName C:\s\car.mb and
            // strSafeFileName car.mb, m_FileOutpath is C:\s\ followed by one more backslash, and
            // m_FileOutpathZips is C:\s followed by constValue.zipdic.
            string m_FileOutpath = m_FileName.Replace(m_SafeFileName, "") + "\\";
            string[] m_ZipSafeFileNames = { m_FileName, m_FileOutpath };
            string m_FileOutpathZip = m_FileName.Replace(hzm_FileName, "") + constValue.ziptype;
            string m_FileOutpathZips = m_FileName.Replace("\\" + m_SafeFileName, "") + constValue.zipdic;
            string m_FileOutpathZips2 = m_FileOutpathZips;
            string m_FileOutpathZips3 = m_FileOutpathZips2 + "\\" + m_SafeFileName.Replace(hzm_FileName, "") + constValue.ziptype;

            String filepath = strFileName;
            String dirType = strSafeFileName;

            Hashtable hs = new Hashtable();

            if (type == 1)
            {
                // For type 1, fileName is the zip's name, not the scene's, and outfile lies beside
                // the extracted scene as <extraction folder><zipdic>\<zip name>.
                hs.Add("type", "1");
                hs.Add("fileName", zipFile);
                hs.Add("filepath", filepath);
                hs.Add("str", strPyPath);
                hs.Add("dirpath", m_FileOutpath);
                hs.Add("zippath", m_FileOutpath);
                hs.Add("srcFile", m_FileName);
                hs.Add("outfile", m_FileOutpathZips + "\\" + zipFile);
                hs.Add("zipFrom", zipFrom);
                hs.Add("begin", fm == null ? null : fm.begin);
            }
            else
            {
                // The folder name has 17 digits at millisecond resolution, so analyses started
                // one after another in the same second (the pause below parts them) each get a
                // folder of their own, and the delete below wipes no other row's copy.
                string stamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                hs.Add("type", "0");
                hs.Add("fileName", m_SafeFileName);
                hs.Add("filepath", filepath);
                hs.Add("str", strPyPath);
                hs.Add("dirpath", m_FileOutpath);
                // For type 0, zippath is TempPath\Upload\<stamp><zipdic>\<name without
                // extension><ziptype>. For car.mb and stamp S it is TempPath\Upload\S + zipdic +
                // \car + ziptype.
                hs.Add("zippath", constValue.TempPath + "\\Upload\\" + stamp + constValue.zipdic + "\\" + dirType.Replace(hzm_FileName, "") + constValue.ziptype);
                hs.Add("outfile", constValue.TempPath + "\\Upload\\" + stamp);
                //创建存放文件的临时目录
                if (Directory.Exists(Convert.ToString(hs["outfile"])))
                {
                    DirFile.DeleteFile(Convert.ToString(hs["outfile"]), true);
                }
                Thread.Sleep(100);
                if (!Directory.Exists(Convert.ToString(hs["outfile"])))
                {
                    Directory.CreateDirectory(Convert.ToString(hs["outfile"]));
                }
                hs.Add("srcFile", m_FileName);
                hs.Add("begin", fm.begin);
                // The source is copied into the stamp folder under its safe name. File.Copy throws
                // if that target already exists; the delete and create above leave a freshly made
                // folder.
                File.Copy(m_FileName, Convert.ToString(hs["outfile"]) + "\\" + dirType);
            }
            // Invoke is synchronous: the caller, which may be the timer thread, waits until
            // Threadrun has recorded the table on the UI thread.
            this.Dispatcher.Invoke(new AddAStudentEvent(this.Threadrun), hs);
        }

        /// <summary>
        /// 记录场景分析信息并刷新列表
        /// </summary>
        /// <param name="si">分析参数集</param>
        private void AddAStudent(Hashtable si)
        {
            // Records the table the same way Threadrun does, then replaces the grid's ItemsSource
            // with a fresh reload, which detaches the grid from olist.
            ScenariosAnalysisBu sb = new ScenariosAnalysisBu();
            sb.LogSetting(this.Scenariosdata, Convert.ToString(si["fileName"]), Convert.ToString(si["filepath"]), Convert.ToString(si["str"]), Convert.ToString(si["outfile"]), Convert.ToString(si["zippath"]), si);
            dataGridTop.ItemsSource = sb.ReLoadFileStart();
        }

        /// <summary>
        /// 记录场景分析信息
        /// </summary>
        /// <param name="hs">分析参数集</param>
        public void Threadrun(System.Collections.Hashtable hs)
        {
            // LogSetting receives the five values it needs as strings plus the whole table, so
            // extra keys such as type, srcFile and begin reach it too. A missing key becomes an
            // empty string through Convert.ToString.
            ScenariosAnalysisBu sb = new ScenariosAnalysisBu();
            sb.LogSetting(this.Scenariosdata, Convert.ToString(hs["fileName"]), Convert.ToString(hs["filepath"]), Convert.ToString(hs["str"]), Convert.ToString(hs["outfile"]), Convert.ToString(hs["zippath"]), hs);
        }

        /// <summary>
        /// Loads the selected row's log, keyed by filename and begin, into Scenariosdata.
        /// Scenariosdata is the DataContext, so bound fields show that row's results.
        /// </summary>
        private void dataGridTop_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dataGridTop.SelectedItem != null)
            {
                ScenariosAnalysisBu sb = new ScenariosAnalysisBu();
                string m_filename = ((FileM)dataGridTop.SelectedItem).filename;
                string begin = ((FileM)dataGridTop.SelectedItem).begin;
                sb.SelectDbLog(m_filename, Scenariosdata, begin);
            }
        }

        /**场景分析跳过**/
        private void SkipAnalysis(string strFileName, string strSafeFileName, string zipFile, string zipFrom, FileM fm)
        {
            // Queues a zip for upload without analysis. The zip is recorded as a type 3, isskip 1
            // entry, with the name of its first scene entry as filetypename, and is copied into a
            // staging folder. ApplicationM.AddAnalysis stores it and, if that succeeds, the zip is
            // uploaded on the thread pool. Exceptions from GetZipByFileName, the copy or the
            // database call reach SubmitTask_Click.
            String strPyPath = AppDomain.CurrentDomain.BaseDirectory;
            String strShellPath = AppDomain.CurrentDomain.BaseDirectory + constValue.pypath + "\\";

            //获取文件后缀
            string m_FileName = strFileName;
            string hzm_FileName = Path.GetExtension(m_FileName);
            string m_SafeFileName = strSafeFileName;
            string m_FileOutpath = m_FileName.Replace(m_SafeFileName, "") + "\\";
            string[] m_ZipSafeFileNames = { m_FileName, m_FileOutpath };
            string m_FileOutpathZip = m_FileName.Replace(hzm_FileName, "") + constValue.ziptype;
            string m_FileOutpathZips = m_FileName.Replace("\\" + m_SafeFileName, "") + constValue.zipdic;
            string m_FileOutpathZips2 = m_FileOutpathZips;
            string m_FileOutpathZips3 = m_FileOutpathZips2 + "\\" + m_SafeFileName.Replace(hzm_FileName, "") + constValue.ziptype;

            String filepath = strFileName;
            String dirType = strSafeFileName;

            LogHelper.WriteLockLog("开始探索zip中第一个资源文件", true);
            // Only entry names are read; an archive that cannot be opened throws here, before
            // anything is written.
            string sceneName = GetZipByFileName(m_FileName);
            LogHelper.WriteLockLog(string.Format("结束探索zip中第一个资源文件,文件名为{0}",sceneName), true);
            Hashtable hs = new Hashtable();
            // Unlike FileAnalysis, the stamp has second resolution (14 digits), so it names one
            // folder per second.
            string stamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            hs.Add("type", "3");
            hs.Add("fileName", m_SafeFileName);
            hs.Add("filetypename", sceneName);
            hs.Add("filepath", filepath);
            hs.Add("str", strPyPath);
            hs.Add("dirpath", m_FileOutpath);
            hs.Add("zippath", constValue.TempPath + "\\Upload\\" + stamp + constValue.zipdic + "\\" + dirType.Replace(hzm_FileName, "") + constValue.ziptype);
            hs.Add("outfile", constValue.TempPath + "\\Upload\\" + stamp);
            //创建存放文件的临时目录
            if (Directory.Exists(Convert.ToString(hs["outfile"])))
            {
                DirFile.DeleteFile(Convert.ToString(hs["outfile"]), true);
            }
            Thread.Sleep(100);
            // The test is on the "<stamp>un" folder, but both "<stamp>" and "<stamp>un" are
            // created, and the zip is copied into the "un" one.
            if (!Directory.Exists(Convert.ToString(hs["outfile"]) + "un"))
            {
                Directory.CreateDirectory(Convert.ToString(hs["outfile"]));
                Directory.CreateDirectory(Convert.ToString(hs["outfile"]) + "un");
            }
            hs.Add("srcFile", m_FileName);
            // begin is the current local time as text. UploadFiles looks up the upload record by
            // fileName plus this exact string.
            hs.Add("begin", DateTime.Now.ToString());
            hs.Add("zonetag", ComMethods.ZoneTagState);
            hs.Add("nodetag", ComMethods.NodeTagState);
            hs.Add("isskip", "1");//0：表示常规渲染上传，1表示跳过分析上传
            File.Copy(m_FileName, Convert.ToString(hs["outfile"]) + "un\\" + dirType);
            //文件信息存入本地数据库
            bool ischenggong = new ApplicationM().AddAnalysis(hs);
            LogHelper.WriteLockLog("记录添加到数据库，开始线程前", true);
            //通过线程异步处理文件上传
            if (ischenggong)
            {
                // The upload runs on a thread-pool thread, so this method returns to the UI right
                // away.
                ThreadPool.QueueUserWorkItem(new WaitCallback(UploadFiles), hs);
            }
            else
            {
                ShowMessageCurrent("数据库连接失败");
            }
        }

        /// <summary>
        /// 查找zip中的文件类型
        /// </summary>
        /// <param name="zipfilepath"></param>
        /// <returns></returns>
        public static string GetZipByFileName(string zipfilepath)
        {
            try
            {
                // Sets SharpZipLib's process-wide DefaultCodePage to the system ANSI code page, so
                // entry names not stored as UTF-8 decode as the local system wrote them. This
                // affects every later ZipFile use in the process. Entries are scanned in archive
                // order, and the first .ma, .mb or .max, compared in lower case, wins. Its name
                // without folders is returned, or an empty string if nothing matches. Errors are
                // logged and rethrown.
                ICSharpCode.SharpZipLib.Zip.ZipConstants.DefaultCodePage = System.Text.Encoding.Default.CodePage;
                string filename = string.Empty;
                ZipFile file = new ZipFile(zipfilepath);
                foreach (ZipEntry zipEntry in file)
                {
                    string filetype = Path.GetExtension(zipEntry.ToString()).ToLower();
                    if (filetype.Equals(".ma") || filetype.Equals(".mb") || filetype.Equals(".max"))
                    {
                        filename = Path.GetFileName(zipEntry.ToString());
                        break;
                    }
                }
                return filename;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLockLog(ex.Message, true);
                throw ex;
            }
        }

        /// <summary>
        /// 场景分信息上传到服务
        /// </summary>
        /// <param name="obj"></param>
        private void UploadFiles(Object obj)
        {
            // Runs on a thread-pool thread. The lookup key is fileName plus begin from the table.
            // Nothing is uploaded when no record is found or its name is empty.
            Hashtable hs = (Hashtable)obj;
            UploadM upload = new UploadM()
            {
                name = hs["fileName"].ToString(),
                fxbegin = hs["begin"].ToString()
            }.SelectCurrent();
            if (upload != null && !String.IsNullOrEmpty(upload.name))
            {
                cmds.UpLoadFile(upload, 1);
            }
        }


        /// <summary>
        /// 不进行场景分析
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubmitTask_Click(object sender, RoutedEventArgs e)
        {
            // With no row checked, the button runs the skip-analysis path: a confirmation, the
            // plugin-download guard, a zip picker and SkipAnalysis. Any exception from
            // SkipAnalysis is reported as a damaged archive. With rows checked, it submits those
            // rows instead.
            if (this.olist.Where(p=> p.ischeck == "True").Count() == 0)
            {
                if (ShowWarningCurrent("当前存储节点为无锡，确定跳过场景分析吗？"))
                {
                    if (constValue.IsDownload == 0)
                    {
                        ShowMessageCurrent("正在下载场景分析所需的插件，请稍等。。。");
                        return;
                    }
                    OpenFileDialog dialog = new OpenFileDialog();
                    dialog.InitialDirectory = "E:\\work\\test";
                    dialog.Filter = "zip文件|*.zip";
                    dialog.FilterIndex = 2;
                    dialog.RestoreDirectory = true;
                    ScenariosAnalysisBu sb = new ScenariosAnalysisBu();
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string strFileName = dialog.FileName;
                        string strSafeFileName = dialog.SafeFileName;
                        try
                        {
                            SkipAnalysis(strFileName, strSafeFileName, "", "", new FileM());
                            ShowMessageCurrent("任务已提交到文件上传列表中！");
                        }
                        catch (System.Exception ex)
                        {
                            ShowMessageCurrent("压缩包已损坏！");
                        }
                    }
                }
                return;
            }
            // Offset of gdCjfxBody inside the window, used to centre the dialog over it.
            Window win = Window.GetWindow(this);
            Point point = gdCjfxBody.TransformToAncestor(win).Transform(new Point(0, 0));
            // Every checked row must have start "完成"; a single unfinished checked row blocks the
            // whole submit.
            if (this.olist.Where(c => !c.start.Equals("完成") && c.ischeck == "True").Count() > 0)
            {
                ShowMessageCurrent("只有分析完的场景才能提交任务！");
                return;
            }
            // The timer is stopped so no reload merges into olist while the dialog holds the
            // checked list; finally restarts it even on error.
            constValue.aTimerScenariosAnalysis.Stop();
            try
            {
                //收集钩选的文件
                List<FileM> fqFileList = this.olist.Where(p => p.ischeck == "True").ToList();
                WCkjg wck = new WCkjg(fqFileList, this.Scenariosdata);
                this.PointToScreen(new Point(0, 0));
                // Centring is window left plus grid offset plus half the width difference. For
                // example, Left 100, offset 20, grid 800 and dialog 400 give 100 + 20 + 200 = 320.
                wck.Left = win.Left + point.X + ((gdCjfxBody.ActualWidth - wck.Width) / 2);
                wck.Top = win.Top + point.Y + ((gdCjfxBody.ActualHeight - wck.Height) / 2);

                bool? result = wck.ShowDialog();
                // ErrFileName holds the names the dialog refused. Each is followed by ';', and
                // TrimStart strips only leading semicolons, so [a, b] shows as "a;b;".
                if (wck.ErrFileName.Count>0)
                {
                    string errfile = string.Empty;
                    for (int i = 0; i < wck.ErrFileName.Count; i++)
                    {
                        errfile = errfile + wck.ErrFileName[i] + ";";
                    }
                    ShowMessageCurrent(string.Format("提交的任务({0})开启了不渲染最终图像,不能进行提交", errfile.TrimStart(';')));
                }
                // Only an OK result starts the submit. A new BackgroundWorker is stored in
                // constValue each time, and the handlers are added to that new instance only.
                if (result != null && (bool)result)
                {
                    constValue.ScenariosAnalysis.TaskSubmitWork = new BackgroundWorker();
                    constValue.ScenariosAnalysis.TaskSubmitWork.WorkerReportsProgress = true;
                    constValue.ScenariosAnalysis.TaskSubmitWork.DoWork += new DoWorkEventHandler(TaskSubmitWork_DoWork);
                    constValue.ScenariosAnalysis.TaskSubmitWork.RunWorkerCompleted += new RunWorkerCompletedEventHandler(TaskSubmitWork_RunWorkerCompleted);
                    constValue.ScenariosAnalysis.TaskSubmitWork.RunWorkerAsync();
                }
                else if (result != null)
                {
                    wck.Close();
                }
            }
            catch (Exception Err)
            {
            }
            finally
            {
                // This runs as soon as RunWorkerAsync returns. TaskSubmitWork_DoWork stops the
                // timer again when it starts, so a tick can fire in between.
                constValue.aTimerScenariosAnalysis.Start();
            }
        }

        /// <summary>
        /// 异步线程结束以后调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TaskSubmitWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Undoes DoWork's view swap after success or failure alike: hides the loading
            // indicator and shows the grid again, both through the controls' dispatchers.
            loading.Dispatcher.BeginInvoke(new Action(() =>
            {
                loading.Visibility = Visibility.Collapsed;
            }), new object[0]);
            dataGridTop.Dispatcher.BeginInvoke(new Action(() =>
            {
                dataGridTop.Visibility = Visibility.Visible;
            }), new object[0]);
        }

        void TaskSubmitWork_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread, so every UI change is posted through a dispatcher, and
            // messages go through ShowMessageCurrent, which posts too. For each checked, finished
            // row it reloads the record, optionally searches object files, zips it, submits the
            // task, refreshes the grid and starts the upload. A failure on one row is reported and
            // the loop moves on.
            constValue.aTimerScenariosAnalysis.Stop();
            try
            {
                loading.Dispatcher.BeginInvoke(new Action(() =>
                {
                    loading.Visibility = Visibility.Visible;
                }), new object[0]);
                dataGridTop.Dispatcher.BeginInvoke(new Action(() =>
                {
                    dataGridTop.Visibility = Visibility.Hidden;
                }), new object[0]);
                ComMethods cm = new ComMethods();
                // The loop walks a copy of the list as it was submitted, whose checked rows stay
                // checked whatever the page then does to its own list.
                List<FileM> submitted = this.olist.ToList();
                for (int i = 0; i < submitted.Count; i++)
                {
                    if (submitted[i].ischeck.Equals("True"))
                    {
                        if (!submitted[i].start.Equals("完成"))
                        {
                            ShowMessageCurrent("当前" + submitted[i].filename + "文件还没分析完，请分析完以后再进行上传！");
                        }
                        else
                        {
                            try
                            {
                                // The record is read again by filename and begin, so the zip and
                                // the submit use the stored values, not the grid row's copy.
                                FileM m_fileM = new ScenariosAnalysisFileM().Select(submitted[i].filename, submitted[i].begin);
                                if (constValue.isAutoObjectToFile)
                                {
                                    sabu.SearchObjectFile(m_fileM);
                                }
                                // zipFile blocks until the external compressor exits, so the
                                // archive exists before SubmitTask and the upload below.
                                zipFile(m_fileM);
                                ScenariosAnalysisBu sb = new ScenariosAnalysisBu();
                                sb.SubmitTask(m_fileM);
                                // The page's list is replaced by a fresh reload; the loop goes on
                                // over the submitted one, so every checked scene is sent.
                                this.olist = sabu.ReLoadFileStart();
                                // Remove takes out the reloaded item that FileM's equality matches
                                // to m_fileM; the resulting list is then handed to the grid.
                                this.olist.Remove(m_fileM);
                                dataGridTop.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    dataGridTop.ItemsSource = this.olist;
                                }), new object[0]);

                                //压缩之后进行文件上传
                                UploadM m_upload = new UploadM()
                                {
                                    name = Path.GetFileName(m_fileM.path),
                                    fxbegin = m_fileM.begin
                                }.SelectCurrent();
                                // The upload record is found by the archive's file name, taken
                                // from m_fileM.path, and the analysis begin. Nothing is sent if
                                // the record is missing or has no name.
                                if (m_upload != null && !String.IsNullOrEmpty(m_upload.name))
                                {
                                    cm.UpLoadFile(m_upload, 1);
                                }
                            }
                            catch (Exception ex)
                            {
                                ShowMessageCurrent("当前" + submitted[i].filename + "文件提交失败：" + ex.Message);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors outside the per-row try are shown in a plain MessageBox, raised from this
                // worker thread.
                System.Windows.MessageBox.Show(ex.Message);
            }
            finally
            {
                // Restarted whether the loop finished or failed.
                constValue.aTimerScenariosAnalysis.Start();
            }
        }

        /// <summary>
        /// Runs the external program at BaseDirectory + pypath + pyzipexe with two quoted
        /// arguments, file.path and file.suopath, and waits for it to finish. The folder part of
        /// file.path is created first. For D:\out\car.zip that folder is D:\out\, with its trailing
        /// separator.
        /// </summary>
        private static void zipFile (FileM file)
        {
            String fileName = Path.GetFileName(file.path);
            String folder = file.path.Remove(file.path.Length - fileName.Length);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            PluginsM plugins = new PluginsM();
            plugins.SelectIsCheck();
            string strShellPath = AppDomain.CurrentDomain.BaseDirectory;
            strShellPath = strShellPath + constValue.pypath + constValue.pyzipexe;

            //创建Process对象
            Process p = new Process();

            //设定程序名
            p.StartInfo.FileName = strShellPath;

            //设定参数
            p.StartInfo.Arguments = "\"" + file.path + "\" \"" + file.suopath + "\"";

            //关闭Shell的使用
            p.StartInfo.UseShellExecute = false;

            //重定向标准输入
            p.StartInfo.RedirectStandardInput = true;

            //重定向标准输出  
            p.StartInfo.RedirectStandardOutput = true;

            //不重定向错误输出：它没有被读取，管道写满会卡住压缩进程
            p.StartInfo.RedirectStandardError = false;

            //设置不显示DOS窗口
            p.StartInfo.CreateNoWindow = true;

            //启动进程
            p.Start();

            p.StandardInput.AutoFlush = true;
            // ReadToEnd comes before WaitForExit: the output is drained while the process runs, so
            // a full stdout pipe cannot stall it, and the call returns only when the process
            // closes its output.
            string output = p.StandardOutput.ReadToEnd();
            LogHelper.WriteLockLog("压缩文件返回内容：" + output, true);
            //让进程等待，等待压缩程序执行完成，不加这一行，可能无法完成指定的任务  
            p.WaitForExit();
            //关闭压缩进程  
            p.Close();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The row comes from the button's CommandParameter. A row still being analysed cannot
            // be deleted; otherwise the confirmation dialog performs the deletion.
            FileM file = (FileM)((Button)sender).CommandParameter;
            if (file != null && file.start.Equals("分析中"))
            {
                ShowMessageCurrent("分析中的文件不能删除！");
                return;
            }
            ShowWarningCurrent("您确定要删除该项目吗？", file);
        }

        private void dataGridTop_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Only the first dropped path is used; any others in the drop are ignored.
            string filePath = Convert.ToString(((Array)e.Data.GetData(System.Windows.DataFormats.FileDrop)).GetValue(0));
            if (!String.IsNullOrEmpty(filePath))
            {
                FileInfo fileinfo = new FileInfo(filePath);
                // The accepted types are whatever constValue.analysisTypeList holds, compared
                // against the extension including its dot and its case.
                if (fileinfo.Exists && constValue.analysisTypeList.Contains(fileinfo.Extension))
                {
                    if (Path.GetExtension(fileinfo.FullName).Equals(".zip"))
                    {
                        FileAnalysisZip(fileinfo.FullName, fileinfo.Name, 0, "");
                    }
                    else
                    {
                        FileAnalysis(fileinfo.FullName, fileinfo.Name, 0, "","",new FileM());
                    }
                }
                else
                {
                    ShowMessageCurrent("仅支持（ma/mb/max）类型的文件！");
                }
            }
        }

        private void dataGridTop_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                // Any file drop is accepted at this stage; the type check happens on Drop.
                e.Effects = System.Windows.DragDropEffects.Link;
            }
            else
            {
                e.Effects = System.Windows.DragDropEffects.None;
            }
        }

        /// <summary>
        /// 重新进行场景分析
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRevAnalyze_Click(object sender, RoutedEventArgs e)
        {
            // Re-runs analysis of one row. It refuses while any row is being analysed, for skipped
            // rows (start "完成" with no end), and when the recorded fxfile no longer exists.
            FileM m_filem = olist.ToList().FirstOrDefault(item => item.start == "分析中");
            if (m_filem != null)
            {
                ShowMessageCurrent("当前有正在分析的场景文件！");
                return;
            }
            var btnContext = (FileM)((Button)sender).CommandParameter;

            if (btnContext != null)
            {
                if (string.IsNullOrEmpty(btnContext.end) && btnContext.start.Equals("完成"))
                {
                    ShowMessageCurrent("此任务已经跳过场景分析,不支持此功能");
                    return;
                }
                if (!File.Exists(btnContext.fxfile))
                {
                    ShowMessageCurrent("当工程文件不存在，可能要分析的文件地址发生了变化！");
                    return;
                }
                new ApplicationM().Select(btnContext.filename, btnContext.begin);
                // A row already marked "分析中" cannot be restarted.
                if (btnContext.start.Equals("分析中"))
                {
                    ShowMessageCurrent("当前正在分析中，请等会再进行重新分析！");
                    return;
                }

                // The row is marked as analysing before its analysis record, grid row and log page
                // are deleted; the new analysis is recorded afterwards.
                btnContext.start = "分析中";
                new AnalysisM().DeleteFile(btnContext);

                dataGridTop.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The removal is posted, so it happens after this handler returns.
                    olist.Remove(btnContext);
                }), new object[0]);

                new LogPageSetting().Delete(btnContext.filename, btnContext.begin);

                //重新分析
                if (System.IO.Path.GetExtension(btnContext.fxfile).Equals(".zip"))
                {
                    FileAnalysisZip(btnContext.fxfile, btnContext.filename, 0, "");
                }
                else
                {
                    // The row itself is passed as fm, so the new record keeps the old begin value
                    // and stays under the same filename-plus-begin key.
                    FileAnalysis(btnContext.fxfile, btnContext.filename, 0, "","",btnContext);
                }
            }
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 查看场景分析结果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Opens WCkjg for one finished, analysed row. Rows with no end are skipped-analysis
            // rows and have no results to show. The timer is stopped while the dialog is open.
            var btnContext = (FileM)((Button)sender).CommandParameter;
            if (btnContext != null)
            {
                if (string.IsNullOrEmpty(btnContext.end))
                {
                    ShowMessageCurrent("此任务已经跳过场景分析,不支持此功能");
                    return;
                }
                Window win = Window.GetWindow(this);
                Point point = gdCjfxBody.TransformToAncestor(win).Transform(new Point(0, 0));
                if (!btnContext.start.Equals("完成"))
                {
                    ShowMessageCurrent("只有分析完的场景才能查看结果！");
                    return;
                }
                constValue.aTimerScenariosAnalysis.Stop();
                try
                {
                    WCkjg wck = new WCkjg(btnContext, this.Scenariosdata);
                    this.PointToScreen(new Point(0, 0));
                    wck.Left = win.Left + point.X + ((gdCjfxBody.ActualWidth - wck.Width) / 2);
                    wck.Top = win.Top + point.Y + ((gdCjfxBody.ActualHeight - wck.Height) / 2);
                    bool? result = wck.ShowDialog();
                    if (result != null && (bool)result)
                    {
                        // The row is checked so that TaskSubmitWork_DoWork picks it up. DoWork processes
                        // every checked row, not just this one.
                        btnContext.ischeck = "True";
                        constValue.ScenariosAnalysis.TaskSubmitWork = new BackgroundWorker();
                        constValue.ScenariosAnalysis.TaskSubmitWork.WorkerReportsProgress = true;
                        constValue.ScenariosAnalysis.TaskSubmitWork.DoWork += new DoWorkEventHandler(TaskSubmitWork_DoWork);
                        constValue.ScenariosAnalysis.TaskSubmitWork.RunWorkerCompleted += new RunWorkerCompletedEventHandler(TaskSubmitWork_RunWorkerCompleted);
                        // The "0" argument is never read by TaskSubmitWork_DoWork.
                        constValue.ScenariosAnalysis.TaskSubmitWork.RunWorkerAsync("0");
                    }
                    else if (result != null)
                    {
                        // Cancelling unchecks the row, even if it was checked before the dialog
                        // opened.
                        btnContext.ischeck = "False";
                    }
                }
                catch (Exception Err)
                {
                }
                finally
                {
                    constValue.aTimerScenariosAnalysis.Start();
                }
            }
        }

        #region 任务删除方法
        /// <summary>
        /// 重载方法
        /// </summary>
        /// <param name="mess"></param>
        private void ShowWarningCurrent(String mess, FileM s)
        {
            // Delete confirmation, shown with the timer stopped. A confirmed delete removes the
            // database record, the row, and the folders at s.suopath and s.suopath + zipdic. Any
            // exception is swallowed, and finally restarts the timer.
            constValue.aTimerScenariosAnalysis.Stop();
            try
            {
                Window win = Window.GetWindow(this);
                Point point = gdCjfxBody.TransformToAncestor(win).Transform(new Point(0, 0));
                MessageM mera = new MessageM();
                mera.messagLbl = mess;
                mera.timerCount = constValue.timerClose;
                mera.autoClose = false;
                this.PointToScreen(new Point(0, 0));
                WarningWin ww = new WarningWin(mera);
                ww.Left = win.Left + point.X + ((gdCjfxBody.ActualWidth - ww.Width) / 2);
                ww.Top = win.Top + point.Y + ((gdCjfxBody.ActualHeight - ww.Height) / 2);
                ww.ShowDialog();
                bool confirmed = ww.resultValue;
                if (confirmed)
                {
                    ScenariosAnalysisBu sb = new ScenariosAnalysisBu();
                    sb.DeleteFile(s);
                    this.olist.Remove(s);
                    // Assigning ItemsSource directly replaces the one-way binding set in InitData
                    // with a local value pointing at the same collection.
                    this.dataGridTop.ItemsSource = olist;
                    DirFile.DeleteFile(s.suopath, true);
                    //删除压缩文件的临时文件
                    DirFile.DeleteFile(s.suopath + constValue.zipdic, true);
                }
            }
            catch (System.Exception ex)
            {
            }
            finally
            {
                constValue.aTimerScenariosAnalysis.Start();
            }
        }

        /// <summary>
        /// Confirmation for the skip-analysis path, shown with SkipSceneAnalysis; returns that
        /// dialog's resultValue. It must be called on the UI thread, and it does not stop the
        /// timer.
        /// </summary>
        private bool ShowWarningCurrent(String mess)
        {
            Window win = Window.GetWindow(this);
            Point point = gdCjfxBody.TransformToAncestor(win).Transform(new Point(0, 0));
            MessageM mera = new MessageM();
            mera.messagLbl = mess;
            mera.timerCount = constValue.timerClose;
            mera.autoClose = false;
            this.PointToScreen(new Point(0, 0));
            SkipSceneAnalysis ww = new SkipSceneAnalysis(mera);
            ww.Left = win.Left + point.X + ((gdCjfxBody.ActualWidth - ww.Width) / 2);
            ww.Top = win.Top + point.Y + ((gdCjfxBody.ActualHeight - ww.Height) / 2);
            ww.ShowDialog();
            return ww.resultValue;
        }
        /// <summary>
        /// 消息窗口
        /// </summary>
        /// <param name="mess"></param>
        private void ShowMessageCurrent(String mess)
        {
            // Posted with BeginInvoke, so it can be called from worker threads and returns before
            // the message appears. The box sits at the top of gdCjfxBody, centred across its
            // width, with autoClose set and timerCount taken from constValue.timerClose.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Window win = Window.GetWindow(this);
                Point point = gdCjfxBody.TransformToAncestor(win).Transform(new Point(0, 0));
                MessageM mera = new MessageM();
                mera.messagLbl = mess;
                mera.timerCount = constValue.timerClose;
                mera.autoClose = true;
                this.PointToScreen(new Point(0, 0));
                MessageBoxWin mw = new MessageBoxWin(mera);
                mw.Top = win.Top + point.Y;
                mw.Left = win.Left + point.X + ((gdCjfxBody.ActualWidth - mw.Width) / 2);
                mw.ShowDialog();
            }), new object[0]);
        }

        #endregion

        /// <summary>
        /// 根据所选软件版本整理插件列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRjbb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Builds a plugin list for the version just picked: the constValue.pjm.maya entries
            // whose appVersion equals the first added item as text. Each entry becomes a PlugInM
            // labelled "name version". It is marked "true" when a plugin with the same label is
            // already in Scenariosdata.TackSetting.PlugIn, else "false". e.AddedItems must hold at
            // least one item.
            ObservableCollection<PluginsNr> pluginsNr = new ObservableCollection<PluginsNr>(constValue.pjm.maya
                .Where(plugin => plugin.appVersion == Convert.ToString(e.AddedItems[0])).ToList());
            ObservableCollection<PlugInM> plugInList = new ObservableCollection<PlugInM>();
            foreach (PluginsNr item in pluginsNr)
            {
                PlugInM plugIn = new PlugInM();
                plugIn.PlugIn = item.name + " " + item.version;
                string m_ischeck = "false";
                if (Scenariosdata.TackSetting.PlugIn.FirstOrDefault(selected => selected.PlugIn == (item.name + " " + item.version)) != null)
                {
                    m_ischeck = "true";
                }
                plugIn.CurrentPlugIn = m_ischeck;
                plugInList.Add(plugIn);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            new ApplicationM();
            // SelectedItem is null when no row is selected, and the cast then yields null.
            FileM fm = (FileM)this.dataGridTop.SelectedItem;
        }
        #endregion
    }
}
