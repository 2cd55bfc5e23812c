/*
 * Lists the files being uploaded and lets the user pause, resume, delete, render or pre-render
 * each row. FileUploadBu supplies the list model: with typeF 0 the constructor loads, sorts and
 * binds it. Afterwards a shared five-second timer and the Rush event reload it off the UI thread
 * and swap it in as DataContext. Each button receives its row as an UploadM through
 * CommandParameter and checks the row's status text, where "上传中" marks uploading and "完成"
 * finished. Upload threads are kept in constValue.tpm under the key name plus fxbegin. Dispose
 * detaches the timer and event handlers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using RenderClient.Control;
using RenderClient.Module;
using RenderClient.Views;
using System.Threading;
using System.Timers;
using System.Collections.Specialized;

namespace RenderClient.Views
{
    /// <summary>
    /// 文件上传
    /// </summary>
    public partial class FileUpload : UserControl, IDisposable
    {
        /// <summary>
        /// Model loaded at construction; the delete and render buttons remove rows from this
        /// instance.
        /// </summary>
        FileUploadM fum;

        /// <summary>
        /// Loads and reloads the upload list and starts split uploads.
        /// </summary>
        FileUploadBu fub;

        /// <summary>
        /// Submits render and pre-render tasks.
        /// </summary>
        TaskManageBu tmg;
        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            constValue.aTimerFileUpload.Elapsed -= new ElapsedEventHandler(OnTimedEvent);
            tblnodetag.Rush -= Tblnodetag_Rush;
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Passed to the WCkjg dialogs opened by the render and pre-render buttons.
        /// </summary>
        public ScenariosAnalysisM Scenariosdata = new ScenariosAnalysisM();

        /// <summary>
        /// fum, fub and tmg are still null here, so each is created. Only typeF 0 loads, sorts and
        /// binds the list at once; other values leave DataContext empty until the first reload. The
        /// timer is shared, so the interval and start set here apply to every subscriber.
        /// </summary>
        public FileUpload(int typeF)
        {
            InitializeComponent();

            if (fum == null)
            {
                fum = new FileUploadM();
            }

            if (fub == null)
            {
                fub = new FileUploadBu();
            }
            if (tmg == null)
            {
                tmg = new TaskManageBu();
            }
            if (Scenariosdata == null)
            {
                Scenariosdata = new ScenariosAnalysisM();
            }
            if (typeF == 0)
            {
                fub.LoadInit(fum);
                OrderByFum();
                this.DataContext = fum;
            }
            constValue.aTimerFileUpload.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            constValue.aTimerFileUpload.Interval = 5000;
            constValue.aTimerFileUpload.Start();
            tblnodetag.Rush += Tblnodetag_Rush;
        }

        /// <summary>
        /// Same reload as the timer but without its overlap guard; the list is fetched on the
        /// calling thread and only the swap runs on the UI thread.
        /// </summary>
        private void Tblnodetag_Rush(string tag)
        {
            FileUploadM temp = fub.ReLoadInit();
            this.Dispatcher.Invoke(new Action(() =>
            {
                // When no model or an empty list was bound, columns 6 and 7 are reset to width 80
                // before the new model is bound.
                if (this.DataContext == null || (this.DataContext as FileUploadM).FileUpload.Count == 0)
                {
                    this.dataGridTop.Columns[6].Width = 80;
                    this.dataGridTop.Columns[7].Width = 80;

                }
                this.DataContext = temp;
            }));
        }
        /// <summary>
        /// 每隔5秒的时间刷新TOP的状态
        /// </summary>
        private int inTimer = 0;
        /// <summary>
        /// Timer ticks run on pool threads and can overlap. Interlocked.Exchange lets a tick in
        /// only if the flag was 0, so a tick that arrives while a reload is still running is
        /// dropped rather than queued. The finally block clears the flag even if the reload throws.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            if (Interlocked.Exchange(ref inTimer, 1) == 0)
            {
                try
                {
                    FileUploadM temp = fub.ReLoadInit();

                    // Invoke blocks this tick until the UI thread has swapped the model, so the
                    // flag stays set for the whole reload.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (this.DataContext == null || (this.DataContext as FileUploadM).FileUpload.Count == 0)
                        {
                            this.dataGridTop.Columns[6].Width = 80;
                            this.dataGridTop.Columns[7].Width = 80;

                        }
                        this.DataContext = temp;
                    }));
                }
                finally
                {
                    Interlocked.Exchange(ref inTimer, 0);
                }
            }
        }

        private void DiffData(FileUploadM fumNew)
        {
            foreach (UploadM upload in fum.FileUpload)
            {
                //如果是当前上传位置进度没发生变化的话，将不做变更，如果发生变化刷新页面
                string filename = upload.name;
                List<UploadM> matches = fumNew.FileUpload.Where<UploadM>(p => p.name == filename && p.fxbegin == upload.fxbegin).ToList();
                if (matches.Count > 0)
                {
                    int splitlen = Convert.ToInt32(!string.IsNullOrEmpty(matches[0].splitlen) ? matches[0].splitlen : "0");

                    int curentline = Convert.ToInt32(!string.IsNullOrEmpty(matches[0].curentline) ? matches[0].curentline : "0");

                    string start = matches[0].start;

                    if (splitlen == 0)
                    {
                        upload.curentline = "0%";
                    }
                    else
                    {
                        double ratio = (Convert.ToDouble(curentline)) / Convert.ToDouble(splitlen);
                        string percent = ratio.ToString("0%");

                        if (("2").Equals(start))
                        {
                            upload.curentline = "100%";
                        }
                        else if (percent.Equals("100%"))
                        {
                            upload.curentline = "99%";
                        }
                        else
                        {
                            upload.curentline = percent;
                        }
                    }
                    upload.start = start;
                    upload.startCode = start;

                    upload.startime = matches[0].startime;
                    upload.endtime = matches[0].endtime;
                }
            }
        }

        /// <summary>
        /// Puts uploading rows first in their current order, then the rest by startCode ascending
        /// and, within equal codes, by endtime descending. FileUpload is then replaced by a new
        /// collection in that order.
        /// </summary>
        private void OrderByFum()
        {
            List<UploadM> uploading = fum.FileUpload.Where<UploadM>(a => a.startCode == constValue.UploadStart.UploadIng.ToString()).ToList<UploadM>();
            List<UploadM> others = fum.FileUpload.Where<UploadM>(a => a.startCode != constValue.UploadStart.UploadIng.ToString()).OrderBy(a =>a.startCode).ThenByDescending(b => b.endtime).ToList<UploadM>();
            uploading.AddRange(others);
            fum.FileUpload = new ObservableCollection<UploadM>(uploading);
        }

        /// <summary>
        /// 暂停上传
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            UploadM wm = (UploadM)((Button)sender).CommandParameter;

            if (wm == null)
            {
                return;
            }

            // Only a row showing "上传中" can be paused; its stop status is saved through FileModel
            // before its upload thread is suspended.
            if (!wm.start.Equals("上传中"))
            {
                ShowMessageCurrent("只能对上传中的文件暂停！");
                return;
            }

            try
            {
                FileModel fm = new FileModel() { Filename = wm.name, Start = constValue.UploadStart.UploadStop, Md5 = "1aa", fxbegin = wm.fxbegin };
                fm.UpdateStop();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // The thread key is the plain concatenation of the file name and the fxbegin text, the
            // same key that resume looks up.
            constValue.tpm.SuspendThread(wm.name + wm.fxbegin);
        }

        /// <summary>
        /// Modal message that closes by itself, placed at the top edge of gdCjfxBody and centred
        /// across it; e.g. window Left 100, body X 200, body width 800 and dialog width 400 give
        /// Left 100 + 200 + 200 = 500.
        /// </summary>
        private void ShowMessageCurrent(string mess)
        {
            Window win = Window.GetWindow(this);
            Point popPoint = gdCjfxBody.TransformToAncestor(win).Transform(new Point(0, 0));
            MessageM mm = new MessageM();
            mm.messagLbl = mess;
            mm.timerCount = constValue.timerClose;
            mm.autoClose = true;
            Point startPoint = this.PointToScreen(new Point(0, 0));
            MessageBoxWin wcs = new MessageBoxWin(mm);
            wcs.Top = win.Top + popPoint.Y;
            wcs.Left = win.Left + popPoint.X + (gdCjfxBody.ActualWidth - wcs.Width) / 2;
            wcs.ShowDialog();
        }

        /// <summary>
        /// Modal confirmation centred on gdCjfxBody in both directions; it stays open until
        /// answered, and its resultValue is returned once it closes.
        /// </summary>
        private bool ShowWarningCurrent(string mess)
        {
            Window win = Window.GetWindow(this);
            Point popPoint = gdCjfxBody.TransformToAncestor(win).Transform(new Point(0, 0));
            MessageM mm = new MessageM();
            mm.messagLbl = mess;
            mm.timerCount = constValue.timerClose;
            mm.autoClose = false;
            Point startPoint = this.PointToScreen(new Point(0, 0));
            WarningWin wcs = new WarningWin(mm);
            wcs.Left = win.Left + popPoint.X + (gdCjfxBody.ActualWidth - wcs.Width) / 2;
            wcs.Top = win.Top + popPoint.Y + (gdCjfxBody.ActualHeight - wcs.Height) / 2;
            wcs.ShowDialog();
            return wcs.resultValue;
        }

        /// <summary>
        /// 继续上传
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnReStart_Click(object sender, RoutedEventArgs e)
        {
            UploadM wm = (UploadM)((Button)sender).CommandParameter;

            if (wm == null)
            {
                return;
            }

            if (wm.start.Equals("上传中"))
            {
                ShowMessageCurrent("文件已经在上传！");
                return;
            }

            // A suspended thread, with or without the Background flag, is resumed. A stopped one
            // is deleted, removed from the list and replaced by a new upload. A thread in any
            // other state is left alone with no message, and when no thread exists a new upload
            // starts.
            ThreadCurrent thr = constValue.tpm.ThreadList.Find(b =>
            {
                return b.ThreadName == wm.name + wm.fxbegin;
            });

            if (thr != null)
            {
                if (thr.ThreadState == (ThreadState.Background | ThreadState.Suspended) || thr.ThreadState == (ThreadState.Suspended))
                {
                    this.ShowMessageCurrent("文件上传已经恢复！");

                    constValue.tpm.ResumeThread(wm.name + wm.fxbegin);
                }
                else if (thr.ThreadState == (ThreadState.Background | ThreadState.Stopped) || thr.ThreadState == (ThreadState.Stopped))
                {
                    //删除该线程，再开启一个线程
                    thr.DeleteThread();
                    constValue.tpm.ThreadList.Remove(thr);

                    //重新开启一个线程

                    UpLoadFile(wm, 1);
                }
            }
            else
            {
                UpLoadFile(wm, 1);
            }
        }

        /// <summary>
        /// typeF 1 marks an upload the user started: finished and uploading rows are refused and a
        /// start message is shown, while other values skip both. The status is set to "1" first and
        /// reset to "0", with a failure message, if any later step throws, including an fxbegin
        /// that Convert.ToDateTime cannot parse.
        /// </summary>
        public void UpLoadFile(UploadM wm, int typeF)
        {
            try
            {
                if (typeF == 1)
                {
                    if (wm == null)
                    {
                        return;
                    }

                    if (wm.start.Equals("完成"))
                    {
                        ShowMessageCurrent("已经上传完的文件无须再次上传！");
                        return;
                    }

                    //如果文件上传中请放弃上传
                    if (wm.start.Equals("上传中"))
                    {
                        ShowMessageCurrent("已经上传，请耐心等待！");
                        return;
                    }
                }
                Ef ef = new Ef();

                FileModel fb = new FileModel();
                fb.UpdateStart(wm.name, "1", wm.fxbegin);

                if (typeF == 1)
                    ShowMessageCurrent("文件开始上传！");

                fb.Filename = wm.name;

                fb.fxbegin = wm.fxbegin;

                DataTable dtable = fb.SelectAllCol();

                ComMethods cmm = new ComMethods();
                Hashtable hst = cmm.uploadFilePath(wm);

                // The server path already saved for this row is reused; if none is saved, the path
                // from uploadFilePath is taken and stored, so a later retry uploads to the same
                // place.
                if (dtable.Rows.Count > 0)
                {
                    if (!string.IsNullOrEmpty(Convert.ToString(dtable.Rows[0]["uploadfilename"])))
                    {
                        ef.uploadfilename = Convert.ToString(dtable.Rows[0]["uploadfilename"]);
                    }
                    else
                    {
                        string upload = Convert.ToString(hst["path"]);

                        fb.UpdateUploadFileName(upload, wm);

                        ef.uploadfilename = upload;
                    }

                    string type = Convert.ToString(dtable.Rows[0]["type"]);
                }

                ef.Log = AppDomain.CurrentDomain.BaseDirectory + constValue.pypath + "log\\" + wm.name;

                string address = hst["url"].ToString();

                // The service URL is used as PostMessage as it is and, with "/file" appended, as
                // the upload address.
                ef.address = address + "/file";
                ef.fileNamePath = wm.path;
                ef.saveName = wm.name;

                
                DateTime fxbeginDateTime = Convert.ToDateTime(wm.fxbegin);

                // Strips the file name and the separator before it, then appends "\o"; e.g. path
                // "D:\w\f.max" with name "f.max" gives "D:\w\o", so path must end with name.
                ef.splitSavePath = wm.path.Substring(0, wm.path.Length - wm.name.Length - 1) + "\\o";
                ef.serverSavePath = ef.uploadfilename;
                ef.serverType = "2";
                ef.fromdir = ef.serverSavePath;
                ef.PostMessage = address;
                ef.fxbegin = wm.fxbegin;
                fub.FileSplitUpload(ef);
            }
            catch (System.Exception )
            {
                new FileModel().UpdateStart(wm.name, "0", wm.fxbegin);
                ShowMessageCurrent("文件上传失败！");
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            UploadM wm = (UploadM)((Button)sender).CommandParameter;

            if (wm == null)
            {
                return;
            }

            // Uploading rows must be paused first. After the user confirms, the row is removed
            // locally, the recorded server folder is deleted, and the local thread and folders are
            // removed.
            if (wm.start.Equals("上传中"))
            {
                ShowMessageCurrent("上传中的文件请暂停后再删除！");
                return;
            }
            bool sureDelete = ShowWarningCurrent("您确定要删除该文件吗？");

            if (sureDelete)
            {

                // Removes the first row with the same name and fxbegin; the break is needed
                // because changing the collection makes the next foreach step throw.
                foreach (UploadM item in this.fum.FileUpload)
                {
                    if (item.name.Equals(wm.name) && item.fxbegin.Equals(wm.fxbegin))
                    {
                        this.fum.FileUpload.Remove(item);
                        break;
                    }
                }

                FileModel fm = new FileModel() { Filename = wm.name, fxbegin = wm.fxbegin };
                DataTable dt1 = fm.SelectAllCol();
                ComMethods cmm = new ComMethods();
                Hashtable hst = cmm.uploadFilePath(wm);
                if (dt1.Rows.Count > 0)
                {
                    string uploadFileName = Convert.ToString(dt1.Rows[0]["uploadfilename"]);
                    if (!string.IsNullOrEmpty(uploadFileName))
                    {
                        // Posts the recorded server path and the current user's id to the service
                        // URL with "/dirDelete" appended.
                        var address = hst?["url"];
                        string page = address + "/dirDelete";
                        HttpRequest dl = new HttpRequest();
                        NameValueCollection nvc = new NameValueCollection()
                        {
                            { "src", uploadFileName},
                            { "userId",constValue.usrm.LIST.People.id},
                        };
                        dl.PostMessage(page, nvc);
                    }
                }
                constValue.tpm.DeleteThread(wm.name, wm.fxbegin);
                // For "D:\w\o\f.max" this call gets "D:\w", the text ending two characters before
                // the last backslash, and the next call gets the file's own folder "D:\w\o".
                DirFile.DeleteFile(wm.path.Remove(wm.path.LastIndexOf('\\') - 2), true);//自动删除拆分文件
                DirFile.DeleteFile(wm.path.Remove(wm.path.LastIndexOf('\\')), true);//删除拆分文件

            }
        }

        /// <summary>
        /// 渲染
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDrawing_Click(object sender, RoutedEventArgs e)
        {
            UploadM wm = (UploadM)((Button)sender).CommandParameter;

            if (wm == null)
            {
                return;
            }

            // Rendering is allowed only for finished rows; the WCkjg dialog opens in mode 0,
            // centred on gdCjfxBody, and a false result cancels.
            if (!wm.start.Equals("完成"))
            {
                ShowMessageCurrent("文件上传完毕后才能进行渲染！");
                return;
            }

            Window win = Window.GetWindow(this);
            Point popPoint = gdCjfxBody.TransformToAncestor(win).Transform(new Point(0, 0));
            WCkjg wcs = new WCkjg(wm, Scenariosdata, 0);
            Point startPoint = this.PointToScreen(new Point(0, 0));
            wcs.Left = win.Left + popPoint.X + (gdCjfxBody.ActualWidth - wcs.Width) / 2;
            wcs.Top = win.Top + popPoint.Y + (gdCjfxBody.ActualHeight - wcs.Height) / 2;


            bool? result = wcs.ShowDialog();

            if (result.HasValue && result.Value == false)
            {
                return;
            }
            else
            {
                string reply = "";
                try
                {
                    //提交渲染任务
                    reply = this.tmg.PostTask(wm);

                    // A reply equal to PostTaskRequest means the task was accepted, and the row
                    // leaves this list. NoBalance gets its own message, and any other reply or an
                    // exception reports failure.
                    if (reply.Equals(constValue.PostTaskRequest))
                    {
                        this.fum.FileUpload.Remove(wm);
                        ShowMessageCurrent("任务已转至任务管理队列!");
                    }
                    else if (reply.Equals(constValue.Pmanager.NoBalance))
                    {
                        ShowMessageCurrent("账户余额不足!");
                    }
                    else
                    {
                        ShowMessageCurrent("任务提交失败!");
                    }
                }
                catch (Exception ex)
                {
                    ShowMessageCurrent("任务提交失败!");
                }
            }
        }
        /// <summary>
        /// 预渲染
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPrDrawing_Click(object sender, RoutedEventArgs e)
        {
            UploadM wm = (UploadM)((Button)sender).CommandParameter;

            if (wm == null)
            {
                return;
            }

            // Same status check and dialog as rendering, but with WCkjg in mode 1.
            if (!wm.start.Equals("完成"))
            {
                ShowMessageCurrent("文件上传完毕后才能进行预渲染！");
                return;
            }

            Window win = Window.GetWindow(this);
            Point popPoint = gdCjfxBody.TransformToAncestor(win).Transform(new Point(0, 0));
            WCkjg wcs = new WCkjg(wm, Scenariosdata, 1);
            Point startPoint = this.PointToScreen(new Point(0, 0));
            wcs.Left = win.Left + popPoint.X + (gdCjfxBody.ActualWidth - wcs.Width) / 2;
            wcs.Top = win.Top + popPoint.Y + (gdCjfxBody.ActualHeight - wcs.Height) / 2;


            bool? result = wcs.ShowDialog();

            if (result != null && result == false)
            {
                return;
            }

            // Without a StrPr the task is submitted with the row's existing pre-render fields.
            if (result != null && wcs.StrPr != null)
            {
                if (result.Value)
                {
                    // StrPr is a comma list with an optional trailing comma; e.g. "10,20,30," sets
                    // prTop 10, pr 20 and prEnd 30. One or two values fill only the leading
                    // fields, and more than three leave all three unchanged.
                    string[] getTabs = wcs.StrPr?.TrimEnd(',').Split(',');

                    if (getTabs.Length == 1)
                    {
                        wm.prTop = getTabs[0];

                    }
                    else if (getTabs.Length == 2)
                    {
                        wm.prTop = getTabs[0];
                        wm.pr = getTabs[1];
                    }
                    else if (getTabs.Length == 3)
                    {
                        wm.prTop = getTabs[0];
                        wm.pr = getTabs[1];
                        wm.prEnd = getTabs[2];
                    }
                }
                else
                {
                    return;
                } 
            }

            string reply = "";
            try
            {
                //提交预渲染任务
                reply = this.tmg.PostPrTask(wm);

                // Unlike a full render, an accepted pre-render keeps the row in the list.
                if (reply.Equals(constValue.PostTaskRequest))
                {
                    ShowMessageCurrent("任务已转至任务管理队列!");
                }
                else if (reply.Equals(constValue.Pmanager.NoBalance))
                {
                    ShowMessageCurrent("账户余额不足!");
                }
                else
                {
                    ShowMessageCurrent("任务提交失败!");
                }
            }
            catch (Exception ex)
            {
                ShowMessageCurrent("任务提交失败!");
            }
        }
    }
}
