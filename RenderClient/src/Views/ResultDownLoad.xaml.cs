/*
 * Shows render-job results that can be downloaded, merging the server's task list with local
 * download records into a paged grid. From the grid the user can restart, pause or delete a
 * download, open its folder, or export a billing spreadsheet. A page change stops the shared
 * constValue.ResultDownLoad_timer and runs a BackgroundWorker that fetches tasks for the current
 * _zonetag, filters them through Context and rebuilds the rows on the dispatcher. When the worker
 * completes, the timer is started at 5000 ms, and each tick calls FileTimerPageReLoad to repeat
 * the fetch and repage. dgIndex, _zonetag, Context.DataSource and PaginGdm are the state shared
 * between these paths.
 */
using CustomControlLibrary;
using model;
using model.APi;
using model.ResultModel;
using model.TaskModel;
using RenderClient.com;
using RenderClient.Control;
using RenderClient.Module;
using RestSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;

namespace RenderClient.Views
{
    /// <summary>
    /// ResultDownLoad.xaml 的交互逻辑
    /// </summary>
    public partial class ResultDownLoad : UserControl
    {
        /// <summary>
        /// Zone tag passed as the filter to GetTaskDataByPageIndex; it stays empty until the
        /// tblnodetag Rush event sets it.
        /// </summary>
        private string _zonetag = string.Empty;

        /// <summary>
        /// 1-based current page number; the grid slicing in FileTimer_extend and
        /// FileTimerPageReLoad reads it, and dataPagerFun sets it.
        /// </summary>
        private int dgIndex = 1;
        /// <summary>
        /// At the start of every FileTimerPageReLoad, each entry is written back through
        /// UpdateDownloadFileData; an empty dictionary skips that step.
        /// </summary>
        Dictionary<string, ResultDataModel> _dic = new Dictionary<string, ResultDataModel>();
        /// <summary>
        /// Holds the bound row collection and the total page count used by the pager.
        /// </summary>
        private PagingGdM _paginGdm = new PagingGdM();

        public DedLineRM rfm;
        /// <summary>
        /// Business helper used for the local file lookup, fetching a download URL, starting
        /// downloads, deleting records and dropping jobs on the server.
        /// </summary>
        private ResultDownLoadBu rdb;

        private ResultDataLocalDBModel rdloperate;

        private DownloadInfo dl;
        private bool IsPause;
        /// <summary>
        /// Recreated on every page change, so each load gets its own worker and event handlers.
        /// </summary>
        private BackgroundWorker bgMeet;

        public ResultDownLoad()
        {
            InitializeComponent();
            // Picking a tag in the node tag control stores it and reloads the grid at once.
            this.tblnodetag.Rush += ResultDownLoad_Rush;
            if (this.rfm == null)
            {
                this.rfm = new DedLineRM();
            }
            if (this.rdb == null)
            {
                this.rdb = new ResultDownLoadBu();
            }
            if (rdloperate == null)
            {
                rdloperate = new ResultDataLocalDBModel();
            }
        }

        /// <summary>
        /// 分页点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void dataPager_PageChanged(object sender, PageChangedEventArgs args)
        {
            // The pager's page index is handed to dataPagerFun, which becomes dgIndex.
            dataPagerFun(args.PageIndex);
        }
        /// <summary>
        /// 重新下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnReStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button's CommandParameter carries the row's DedLineRM; any other object
                // becomes null and the click is ignored.
                var dm = ((Button)sender).CommandParameter as DedLineRM;

                if (dm == null)
                {
                    return;
                }
                // is_old "1" marks a history row that is view-only; delete and pause apply the
                // same guard.
                if (dm.is_old == "1")
                {
                    ShowMessageCurrent("此数据为历史数据,只能进行查看！");
                    return;
                }
                ResultFileM resultFile = new ResultFileM();
                // Local download record for this job; only the first row's dpath, start and
                // currentfile columns are read.
                DataTable dt = rdb.SelectFile(dm);
                // A row without a URL asks the server again; the URL is decoded before use, and an
                // empty URL or an exception aborts with a warning.
                if (string.IsNullOrEmpty(dm.loadUrl))
                {
                    //重新获取一次访问地址
                    try
                    {
                        var result = rdb.GetResultFileUrl(UserMcs.userId, dm.job_id);
                        if (!string.IsNullOrEmpty(result.url))
                        {
                            dm.loadUrl = HttpUtility.UrlDecode(result.url);
                            dm.fileName = result.name;
                        }
                        else
                        {
                            ShowWarningCurrent("获取下载地址发生异常信息!");
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowWarningCurrent("获取下载地址发生异常信息!");
                        LogHelper.WriteLockLog("获取下载地址发生异常信息:" + ex.Message, true);
                        return;
                    }
                }
                // A local record with a stored path restarts at that file's location; otherwise a
                // fresh download goes into the configured folder.
                if (dt.Rows.Count > 0 && !string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["dpath"])))
                {
                    // A local start value of "1" means the download is already running, so a
                    // second start is refused.
                    if (Convert.ToString(dt.Rows[0]["start"]).Equals("1"))
                    {
                        ShowMessageCurrent("当前正在下载中，请等会再进行重新下载。");
                        return;
                    }
                    string currentfilename = Convert.ToString(dt.Rows[0]["currentfile"]);
                    string fileNamePath = Convert.ToString(dt.Rows[0]["dpath"]);
                    // Only the file name is kept from the stored path and joined to the current
                    // DownloadPath. For example, stored "D:\old\a.exr" with DownloadPath "E:\dl"
                    // gives "E:\dl\a.exr".
                    fileNamePath = Path.Combine(constValue.DownloadPath, Path.GetFileName(fileNamePath));
                    // A start value of "2" is treated as already downloaded; the user must
                    // confirm, or the click ends here.
                    if (Convert.ToString(dt.Rows[0]["start"]).Equals("2"))
                    {
                        //删除本地已经下载的文件及记录
                        if (ShowWarningCurrent("您已下载过，确定重新下载吗？"))
                        {
                            string zipPath = fileNamePath;
                            string strExtension = Path.GetExtension(zipPath);
                            // Swaps the extension for ".zip", so "E:\dl\a.exr" becomes
                            // "E:\dl\a.zip". A path with no extension simply gets ".zip" appended.
                            zipPath = zipPath.Substring(0, (zipPath.Length - strExtension.Length)) + ".zip";
                            if (File.Exists(zipPath))
                            {
                                File.Delete(zipPath);
                            }
                            // Drops the old local record, then takes the job's thread, found by
                            // job_id as ThreadName, out of the download pool.
                            rdb.DeleteOldDownload(dm);
                            DownThreadCurrent thread = constValue.downPool.ThreadList.Find(t => t.ThreadName == dm.job_id);
                            constValue.downPool.ThreadList.Remove(thread);
                        }
                        else
                        {
                            return;
                        }
                    }

                    // An empty or "0" currentfile means no progress was recorded, so any file at
                    // the path is deleted and the download starts from scratch; otherwise the file
                    // is left in place.
                    if (string.IsNullOrEmpty(currentfilename) || currentfilename.Equals("0"))
                    {
                        if (string.IsNullOrEmpty(currentfilename) || currentfilename.Equals("0"))
                        {
                            if (File.Exists(fileNamePath))
                            {
                                File.Delete(fileNamePath);
                            }
                        }
                    }
                    ShowMessageCurrent("开始下载等耐心等待。");
                    // The local record is marked "1" before the download is handed off, so a
                    // repeated click hits the in-progress check above.
                    resultFile.DedLineRMUpdateStart(dm, "1");
                    EFDown efd = new EFDown();
                    // Colons in the job name become underscores because ':' is not allowed in
                    // Windows file names.
                    efd.dfilename = dm.jobName.Replace(":", "_");
                    efd.dpath = fileNamePath;
                    efd.dDownloadUrl = dm.loadUrl;
                    efd.job_id = dm.job_id;
                    efd.start = dm.start;
                    rdb.FileDownUpload(efd, dm);
                    return;
                }
                else
                {
                    // This path is reached with no record or with an empty dpath; with an empty
                    // currentfile, the raw stored path is checked and deleted.
                    if (dt.Rows.Count > 0)
                    {
                        string fileNamePath = Convert.ToString(dt.Rows[0]["dpath"]);
                        string currentfilename = Convert.ToString(dt.Rows[0]["currentfile"]);
                        if (string.IsNullOrEmpty(currentfilename) || currentfilename.Equals("0"))
                        {
                            if (File.Exists(fileNamePath))
                            {
                                File.Delete(fileNamePath);
                            }
                        }
                    }
                    //开始下载
                    if (constValue.DownloadPath != string.Empty)
                    {
                        string folderpath = constValue.DownloadPath + "\\";
                        EFDown efd = new EFDown();
                        efd.dfilename = dm.jobName.Replace(":", "_");
                        efd.dpath = folderpath;
                        efd.dDownloadUrl = dm.loadUrl;
                        efd.job_id = dm.job_id;
                        efd.start = dm.start;
                        ShowMessageCurrent("开始下载等耐心等待。");
                        resultFile.DedLineRMUpdateStart(dm, "1");
                        rdb.FileDownUpload(efd, dm);
                    }
                }
            }
            catch (Exception ex)
            {
                ShowWarningCurrent("下载时服务器发生异常!");
                LogHelper.WriteLockLog("下载时服务器发生异常:" + ex.Message, true);
            }
        }

        /// <summary>
        /// Prepares a ResultDataModel for a new download under folderpath: it records the local
        /// path and start time, sets status "1" with its display text and colour, and inserts the
        /// model through rtfm.
        /// </summary>
        private void ExecuteNewDownloading(string folderpath, ResultDataModel select, ResultDataLocalDBModel rtfm)
        {
            string resultpath = folderpath + "\\";
            EFDown efd = new EFDown();
            efd.dfilename = select.jobName;
            efd.dpath = resultpath;
            efd.fileNamePath = Path.Combine(resultpath, select.jobName);
            efd.dDownloadUrl = select.loadUrl;
            efd.job_id = select.job_id;
            efd.start = select.statusValue;
            select.localpath = Path.Combine(resultpath, select.fileName);
            select.begin = System.DateTime.Now.ToString();
            select.statusValue = "1";
            select.status = Context.ConvertStatus("1");
            select.startBackground = Context.ConvertBackground("1");
            ShowMessageCurrent("开始下载等耐心等待。");
            rtfm.InsertResult(select);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var select = ((Button)sender).CommandParameter as DedLineRM;

                if (select == null)
                {
                    return;
                }
                if (select.is_old == "1")
                {
                    ShowMessageCurrent("此数据为历史数据,只能进行查看！");
                    return;
                }
                // The job is dropped on the server before the local record is removed. If the
                // server call throws, the local record stays and the catch logs it.
                if (ShowWarningCurrent("您确定要删除该项目吗？"))
                {

                    Hashtable hash = new Hashtable();
                    hash.Add("job_id", select.job_id);
                    rdb.PostDropRendJob(select.job_id, UserMcs.userId, UserMcs.token);
                    rdb.DeleteOldDownload(select);
                    // Reloads the grid right away so the deleted row disappears without waiting
                    // for the timer.
                    FileTimerPageReLoad();
                }
            }
            catch (Exception ex)
            {
                ShowWarningCurrent("删除数据发生异常!");
                LogHelper.WriteLockLog("删除数据发生异常:" + ex.Message, true);
            }
        }
        /// <summary>
        /// 打开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            var select = ((Button)sender).CommandParameter as DedLineRM;
            DataTable dt = rdb.SelectFile(select);
            // Opens Explorer on the folder that holds the recorded file; nothing happens when
            // there is no record or dpath is empty.
            if (dt.Rows.Count > 0 && !string.IsNullOrEmpty(dt.Rows[0]["dpath"].ToString()))
            {
                string resultpath = Convert.ToString(dt.Rows[0]["dpath"]);
                Process.Start("explorer.exe", Path.GetDirectoryName(resultpath));
            }
        }

        /// <summary>
        /// 暂停下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var select = ((Button)sender).CommandParameter as DedLineRM;
                if (select == null)
                {
                    return;
                }
                if (select.is_old == "1")
                {
                    ShowMessageCurrent("此数据为历史数据,只能进行查看！");
                    return;
                }
                // start holds the status display text copied in DataTranOtherData or
                // FileTimer_extend, so it is compared with the text "下载中" rather than a code.
                if (!select.start.Equals("下载中"))
                {
                    ShowMessageCurrent("只能暂停正在下载中的任务！");
                    return;
                }
                if (ShowWarningCurrent("确定暂停该下载吗？"))
                {
                    // Suspends the pool thread keyed by job_id, then records the stop in the local
                    // store through DownloadTaskStop.
                    constValue.downPool.SuspendThread(select.job_id);
                    ResultFileM entity = new ResultFileM();
                    entity.job_id = select.job_id;
                    entity.filename = select.jobName;
                    entity.begin = select.begin;
                    entity.DownloadTaskStop(entity);
                }
            }
            catch (Exception ex)
            {
                ShowWarningCurrent("暂停下载发生异常!");
                LogHelper.WriteLockLog("暂停下载发生异常:" + ex.Message, true);
            }
        }

        /// <summary>
        /// 消息提醒
        /// </summary>
        private void ShowMessageCurrent(string mess)
        {
            // Places an auto-closing dialog at the top edge of gdCjfxBody, centred horizontally.
            // For example, window Left 100, point.X 200, ActualWidth 800 and dialog Width 300 give
            // Left 100+200+250=550. It needs the UI thread, so background callbacks reach it
            // through the Dispatcher.
            Window window = Window.GetWindow(this);
            Point point = gdCjfxBody.TransformToAncestor(window).Transform(new Point(0, 0));
            MessageM message = new MessageM();
            message.messagLbl = mess;
            message.timerCount = constValue.timerClose;
            message.autoClose = true;

            var location = this.PointToScreen(new System.Windows.Point(0, 0));

            MessageBoxWin messWin2 = new MessageBoxWin(message);
            messWin2.Top = window.Top + point.Y;
            messWin2.Left = window.Left + point.X + (gdCjfxBody.ActualWidth - messWin2.Width) / 2;
            messWin2.ShowDialog();
        }

        /// <summary>
        /// 确定提醒
        /// </summary>
        /// <param name="mess"></param>
        /// <returns></returns>
        private bool ShowWarningCurrent(string mess)
        {
            // Same placement, but centred on both axes and without auto-close; ShowDialog blocks
            // until the user answers, and resultValue is returned as the confirmation.
            Window window = Window.GetWindow(this);
            Point point = gdCjfxBody.TransformToAncestor(window).Transform(new Point(0, 0));
            MessageM message = new MessageM();
            message.messagLbl = mess;
            message.timerCount = constValue.timerClose;
            message.autoClose = false;

            var location = this.PointToScreen(new System.Windows.Point(0, 0));

            WarningWin messWin2 = new WarningWin(message);
            messWin2.Left = window.Left + point.X + (gdCjfxBody.ActualWidth - messWin2.Width) / 2;
            messWin2.Top = window.Top + point.Y + (gdCjfxBody.ActualHeight - messWin2.Height) / 2;
            messWin2.ShowDialog();
            return messWin2.resultValue;
        }

        private void dataPagerFun(int currentpage)
        {
            // The shared timer is stopped so a periodic reload cannot overlap this page load;
            // bgMeet_RunWorkerCompleted starts it again.
            if (constValue.ResultDownLoad_timer.Enabled)
            {
                constValue.ResultDownLoad_timer.Stop();
            }
            dgIndex = currentpage;
            // The page number travels as the worker argument.
            bgMeet = new BackgroundWorker();
            bgMeet.WorkerReportsProgress = true;
            bgMeet.DoWork += new DoWorkEventHandler(bgMeet_DoWork);
            bgMeet.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgMeet_RunWorkerCompleted);
            bgMeet.RunWorkerAsync(currentpage);
        }

        /// <summary>
        /// 选择上方tag
        /// </summary>
        /// <param name="tag"></param>
        private void ResultDownLoad_Rush(string tag)
        {
            _zonetag = tag;
            // Runs the reload on the calling thread, outside the worker.
            FileTimerPageReLoad();
        }

        private void bgMeet_DoWork(object sender, DoWorkEventArgs e)
        {
            // DoWork runs on a pool thread, so the loading indicator is changed through the
            // Dispatcher.
            this.loading.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.loading.Visibility = Visibility.Visible;
            }), null);
            int pageIndex = Convert.ToInt32(e.Argument);
            TaskManageBu tmb = new TaskManageBu();
            // Fetches the task list with empty filters except the zone tag; paging happens locally
            // in FileTimer_extend.
            var result = tmb.GetTaskDataByPageIndex(UserMcs.userId, string.Empty, string.Empty, _zonetag);
            if (result == null)
            {
                // A null result returns early; the completion handler still collapses the loading
                // indicator.
                return;
            }
            List<TaskDataModel> tdm = result.TaskDataModel.ToList();
            if (tdm == null)
            {
                return;
            }
            // Runs before FileTimerPageLoad, which reads the server rows from
            // Context.EnableDownloadDb.
            Context.FilterTaskToResult(tdm);
            FileTimerPageLoad();
            this.loading.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.loading.Visibility = Visibility.Collapsed;
            }), null);
        }

        public void FileTimerPageLoad()
        {
            // Local download records and server rows, the latter converted to DedLineRM, are
            // merged by FileTimer_extend.
            List<ResultFileM> localList = new ResultFileM().SelectAll();
            List<ResultDataModel> dbresults = Context.EnableDownloadDb;
            List<DedLineRM> serverList = DataTranOtherData(dbresults);
            FileTimer_extend(localList, serverList);
        }

        public void FileTimer_extend(List<ResultFileM> localDb, List<DedLineRM> serverDb)
        {
            // The whole merge runs on the grid's dispatcher because it changes the bound
            // collection and ItemsSource, while callers may be the worker or the timer thread.
            dataGridRown.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Rows are rebuilt from the server list on every call, so local progress is
                // overlaid again each time.
                this.PaginGdm.DedLineRM.Clear();
                foreach (var item in serverDb)
                {
                    PaginGdm.DedLineRM.Add(item);
                }

                foreach (var item in this.PaginGdm.DedLineRM)
                {
                    foreach (var itemRow in localDb)
                    {
                        // Each server row is matched against every local record by job_id; a row
                        // with no local match keeps its server status.
                        if (item.job_id.Equals(itemRow.job_id))
                        {
                            double result = 0;
                            if (string.IsNullOrEmpty(itemRow.curentline))
                            {
                                result = 0;
                            }
                            else
                            {
                                // Progress is curentline divided by lenFile, so 512 of 2048 gives
                                // 0.25, formatted as "25%"; an empty curentline gives "0%".
                                result = (Convert.ToDouble(itemRow.curentline) / (Convert.ToDouble(itemRow.lenFile)));
                            }
                            string percent = result.ToString("0%");
                            // Only a row whose status is "完成" shows 100%; any other row that
                            // rounds to 100%, such as 0.996, is capped at "99%".
                            if ("完成".Equals(itemRow.start))
                            {
                                percent = "100%";
                            }
                            else if (percent.Equals("100%"))
                            {
                                percent = "99%";
                            }
                            item.curentline = percent;
                            item.start = itemRow.start;
                            item.end = itemRow.end;
                            item.begin = itemRow.begin;
                            item.startBackground = itemRow.startBackground;
                        }
                    }
                }
                Context.DataSource = this.PaginGdm.DedLineRM;
                // Page count is the row count divided by PagCount, rounded up: 23 rows with
                // PagCount 10 gives 2 + 1 = 3.
                this.PaginGdm.Total = Context.DataSource.Count / constValue.PagCount + (Context.DataSource.Count % constValue.PagCount == 0 ? 0 : 1);
                // The current page is the first dgIndex*PagCount rows minus the earlier pages. For
                // page 3 with PagCount 10, take 30 rows and remove the first 20, leaving rows
                // 21–30.
                IEnumerable<DedLineRM> dt2 = Context.DataSource.ToList().Take(dgIndex * constValue.PagCount).ToList();
                if (dgIndex > 1)
                {
                    IEnumerable<DedLineRM> dt1 = Context.DataSource.ToList().Take((dgIndex - 1) * constValue.PagCount).ToList();
                    dt2 = dt2.Except(dt1);
                }
                dataGridRown.ItemsSource = dt2.ToList();
                this.loading.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.loading.Visibility = Visibility.Hidden;
                }), null);
            }), null);
        }

        /// <summary>
        /// Maps each server ResultDataModel to a DedLineRM one to one, in order; start receives the
        /// status display text, not statusValue.
        /// </summary>
        private List<DedLineRM> DataTranOtherData(List<ResultDataModel> serverDb)
        {
            List<DedLineRM> ltrds = new List<DedLineRM>();
            for (int i = 0; i < serverDb.Count; i++)
            {
                DedLineRM dlr = new DedLineRM();
                dlr.end = serverDb[i].end;
                dlr.begin = serverDb[i].begin;
                dlr.job_id = serverDb[i].job_id;
                dlr.jobName = serverDb[i].jobName;
                dlr.fileName = serverDb[i].fileName;
                dlr.money = serverDb[i].money;
                dlr.loadUrl = serverDb[i].loadUrl;
                dlr.start = serverDb[i].status;
                dlr.startBackground = serverDb[i].startBackground;
                dlr.start_time = serverDb[i].start_time;
                dlr.is_old = serverDb[i].is_old;
                ltrds.Add(dlr);
            }
            return ltrds;
        }

        private void bgMeet_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after DoWork, so the pager and loading indicator are touched
            // directly.
            dataPager.PageReload();
            loading.Visibility = Visibility.Collapsed;
            // The timer is set up unless it is already running at 5000 ms. Removing the handler
            // before adding it keeps one subscription when this is reached repeatedly.
            if (!(constValue.ResultDownLoad_timer.Enabled && constValue.ResultDownLoad_timer.Interval == 5000))
            {
                constValue.ResultDownLoad_timer.Elapsed -= new ElapsedEventHandler(OnTimedEventResultDownLoad);
                constValue.ResultDownLoad_timer.Elapsed += new ElapsedEventHandler(OnTimedEventResultDownLoad);
                constValue.ResultDownLoad_timer.Interval = 5000;
                constValue.ResultDownLoad_timer.Start();
            }
            // An exception thrown in DoWork arrives here as e.Error and is logged and shown.
            if (e.Error != null)
            {
                LogHelper.WriteLockLog("加载数据发生异常: " + e.Error.Message, true);
                ShowMessageCurrent("加载数据发生异常!");
            }
        }
        /// <summary>
        /// Static, so it is shared by every instance. Interlocked.Exchange returns the old value: 0
        /// means no reload is running, so this tick proceeds, and overlapping ticks skip.
        /// </summary>
        private static int timerLock = 0;
        private void OnTimedEventResultDownLoad(object source, ElapsedEventArgs e)
        {
            if (Interlocked.Exchange(ref timerLock, 1) == 0)
            {
                FileTimerPageReLoad();
                // Releases the flag; FileTimerPageReLoad catches its own exceptions, so this line
                // is reached after a failed reload too.
                Interlocked.Exchange(ref timerLock, 0);
            }
        }
        /// <summary>
        /// 刷新数据
        /// </summary>
        public void FileTimerPageReLoad()
        {
            // The timer is stopped for the duration of the reload and started again at the end,
            // even after a logged exception.
            constValue.ResultDownLoad_timer.Stop();
            try
            {
                ResultDataLocalDBModel rfmd = new ResultDataLocalDBModel();
                if (this._dic != null && this._dic.Count > 0)
                {
                    string[] keys = this._dic.Keys.ToArray();
                    for (int j = 0; j < keys.Length; j++)
                    {
                        rfmd.UpdateDownloadFileData(this._dic[keys[j]]);
                    }
                }
                TaskManageBu tmb = new TaskManageBu();
                List<TaskDataModel> tdm = null;
                // Same fetch as bgMeet_DoWork, filtered by the current zone tag.
                var tdms = tmb.GetTaskDataByPageIndex(UserMcs.userId, string.Empty, string.Empty, _zonetag);
                if (tdms != null)
                {
                    tdm = tdms.TaskDataModel.ToList();
                }
                else
                {
                    // With no response, the page count becomes zero and the grid gets an empty
                    // collection.
                    PaginGdm.Total = 0;
                    dataGridRown.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        dataGridRown.ItemsSource = new ObservableCollection<ResultDataModel>();
                        dataGridRown.Focus();
                    }), null);
                }
                if (tdm != null)
                {
                    Context.FilterTaskToResult(tdm);
                    FileTimerPageLoad();
                    if (Context.DataSource != null)
                    {
                        // This second repage is queued on the same dispatcher as
                        // FileTimerPageLoad's update, which was queued first, and slices with the
                        // same dgIndex arithmetic.
                        dataGridRown.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (Context.DataSource.Count > 0)
                            {
                                PaginGdm.Total = Context.DataSource.Count / constValue.PagCount + (Context.DataSource.Count % constValue.PagCount == 0 ? 0 : 1);
                                IEnumerable<DedLineRM> dt2 = Context.DataSource.ToList().Take(dgIndex * constValue.PagCount).ToList();
                                if (dgIndex > 1)
                                {
                                    IEnumerable<DedLineRM> dt1 = Context.DataSource.ToList().Take((dgIndex - 1) * constValue.PagCount).ToList();
                                    dt2 = dt2.Except(dt1);
                                }
                                dataGridRown.ItemsSource = dt2.ToList();
                            }
                            else
                            {
                                // An empty data source shows an empty grid instead of a slice.
                                dataGridRown.ItemsSource = new ObservableCollection<ResultDataModel>();
                            }
                            dataGridRown.Focus();
                        }), null);
                    }
                    else
                    {
                        PaginGdm.Total = 0;
                        dataGridRown.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            dataGridRown.ItemsSource = new ObservableCollection<ResultDataModel>();
                            dataGridRown.Focus();
                        }), null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLockLog("刷新数据发生异常: " + ex.Message, true);
            }
            constValue.ResultDownLoad_timer.Start();
        }


        public PagingGdM PaginGdm
        {
            get { return _paginGdm; }
            set { _paginGdm = value; }
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            Billing billing = new Billing();
            // Asks the billing service for the spreadsheet URL for the current zone; an empty
            // result means failure, and "is empty" means there is nothing to export.
            string url = billing.GetDownLoadExcel(UserMcs.userId, UserMcs.token, ComMethods.ZoneTagState);
            if (string.IsNullOrEmpty(url))
            {
                ShowMessageCurrent("获取下载地址失败！");
                return;
            }
            if (url.Equals("is empty"))
            {
                ShowMessageCurrent("没有可供导出的项");
                return;
            }
            // A WinForms folder picker is used; cancelling it aborts the export with a message.
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.Description = "请选择文件路径";

            System.Windows.Forms.DialogResult result = fbd.ShowDialog();
            string savePath = string.Empty;
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                savePath = fbd.SelectedPath;
            }
            else
            {
                ShowMessageCurrent("请选择存储地址！");
                return;
            }
            var _client = new RestClient(url);


            // The saved file takes the last segment of the URL as its name.
            string filename = System.IO.Path.GetFileName(url);

            RestRequest request = new RestRequest(Method.GET);
            // The file is written to the chosen folder when a successful response arrives; a
            // failed request or an error status saves nothing.
            _client.ExecuteAsync(request, (response) =>
            {
                // The callback may run off the UI thread, so both messages go through
                // Dispatcher.BeginInvoke, as ShowMessageCurrent needs the window.
                if (!response.IsSuccessful)
                {
                    this.Dispatcher.BeginInvoke(new Action(() => ShowMessageCurrent("下载失败！")));
                    return;
                }
                byte[] _bytes = response.RawBytes;

                // Writes the whole response body at once, replacing any file of the same name in
                // the chosen folder.
                System.IO.File.WriteAllBytes(System.IO.Path.Combine(savePath, filename), _bytes);
                this.Dispatcher.BeginInvoke(new Action(() => ShowMessageCurrent("下载完成")));
            });
        }


    }
}
