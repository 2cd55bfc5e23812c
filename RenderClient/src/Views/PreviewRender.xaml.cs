/*
 * Shows a live preview of one render task, picked by uid from TaskManage.taskData, and refreshes
 * its labels and thumbnail every three seconds on a DispatcherTimer. GetTaskInfo finds the task
 * through IsTaskUidExisted, which caches the match in TaskInfo, and the window closes itself once
 * the uid drops out of the list. The stop button acts only on a rendering task and asks for
 * confirmation in a centred WarningWin. It closes the preview when the stop call returns a
 * non-error result.
 */
using model.TaskModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Transitionals.Controls;
using Transitionals.Transitions;
using System.Windows.Threading;

namespace RenderClient.Views
{
    /// <summary>
    /// PreviewRender.xaml 的交互逻辑
    /// </summary>
    public partial class PreviewRender : System.Windows.Window
    {
        private string taskuid = string.Empty;
        private string zoneTag = string.Empty;
        private TaskDataModel TaskInfo;
        private DispatcherTimer timer = new DispatcherTimer();
        private TaskManage taskManage;
        public PreviewRender(TaskManage taskmanage, string uid, string _zoneTag)
        {
            this.InitializeComponent();
            this.taskManage = taskmanage;
            this.taskuid = uid;
            this.zoneTag = _zoneTag;

           
            // Runs once before the timer starts, so the labels are filled at once rather than
            // after the first three-second tick.
            this.GetTaskInfo();

            timer.Interval = new TimeSpan(0, 0, 3);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
           
            // Refreshes TaskInfo and the labels; if the uid has vanished, this call stops the
            // timer and closes the window.
            this.GetTaskInfo();
            if (TaskInfo == null)
            {
                return;
            }

            //图片的更改
            VerticalWipeTransition transition = new VerticalWipeTransition();
            mainp.Transition = transition;
            //图片资源
            Image image = new Image();
            BitmapImage bitmap = null;
            if (!string.IsNullOrEmpty(TaskInfo.thumb_url))
            {
                // Appending the current time makes each tick request a different URL, so the
                // thumbnail is loaded again instead of being reused from an earlier request.
                bitmap = new BitmapImage(new Uri(TaskInfo.thumb_url + "?tm=" + DateTime.Now));
            }
            else
            {
                bitmap = new BitmapImage(new Uri("http://static.example/images/login.png?tm=" + DateTime.Now));
            }
            image.Source = bitmap;
            mainp.Content = image;


        }

        private void GetTaskInfo()
        {
            if (taskManage.taskData != null)
            {
                // A null taskData skips everything and leaves the labels as they were; a list
                // without this uid ends the preview.
                if (!this.IsTaskUidExisted(taskuid))
                {
                    timer?.Stop();
                    this.Close();
                    
                    return;
                }
                tbkTaskName.Text = string.Format("文件名：{0}",TaskInfo.taskname);
                tbkMoney.Text = string.Format("实际费用：{0}",TaskInfo.cost);
                tbkProgress.Text = string.Format("渲染进度：{0}",TaskInfo.progress);
                tbkRenderStatus.Text =string.Format("渲染状态：{0}", TaskInfo.statusDisplay);
                tbkStartTime.Text =string.Format("开始时间：{0}", TaskInfo.create_time);
            }
        }

        /// <summary>
        /// Returns on the first task whose uid matches and stores it in TaskInfo, a side effect
        /// that GetTaskInfo and the button handlers read.
        /// </summary>
        private bool IsTaskUidExisted(string taskUid)
        {
            if (taskManage.taskData != null)
            {
                foreach (var task in taskManage.taskData)
                {
                    if (task.uid == taskUid)
                    {
                        this.TaskInfo = task;
                        return true;
                    }
                }
            }
            return false;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            timer?.Stop();
            this.Close();
        }

        private void btnStopTask_Click(object sender, RoutedEventArgs e)
        {
            if(this.TaskInfo == null)
            {
                return;
            }
            // Only a job that is rendering can be stopped from here; other states ignore the click.
            if (this.TaskInfo.status != RenderClient.com.RenderTaskStatus.QTASK_STATUS_RENDERING.ToString())
            {
                return;
            }

            if (this.ShowWarningCurrent("确认要停止任务吗？停止后无法恢复！"))
            {
                TaskManageBu taskmanageBu = new TaskManageBu();
                string result = taskmanageBu.StopTask(this.TaskInfo.uid);
                // Any non-empty reply other than constValue.err counts as success; otherwise the
                // preview stays open and keeps polling.
                if(!string.IsNullOrEmpty(result) && !result.Equals(constValue.err))
                {
                    timer?.Stop();
                    this.Close();
                }
            }

        }

        private bool ShowWarningCurrent(string mess)
        {
            Window win = Window.GetWindow(this);
            // Offset of this element inside its window, added below so the dialog is centred on
            // this content.
            Point relativePoint = this.TransformToAncestor(win).Transform(new Point(0, 0));
            Module.MessageM message = new Module.MessageM();
            message.messagLbl = mess;
            message.timerCount = constValue.timerClose;
            message.autoClose = false;

            Point relativePoint1 = this.PointToScreen(new Point(0, 0));
            //得到顶级容器相对屏幕的位置
            WarningWin dialog = new WarningWin(message);
            //根据顶级容器在設置对话框的位置计算顶级容器应该定位的位置
            dialog.Left = (win.Left + relativePoint.X + (this.ActualWidth - dialog.Width) / 2);
            dialog.Top = (win.Top + relativePoint.Y + (this.ActualHeight - dialog.Height) / 2);
            dialog.ShowDialog();

            // The dialog's result decides whether btnStopTask_Click goes on to stop the task.
            return dialog.resultValue;
        }

    }

}
