using model.TaskModel;
using RenderClient.com;
using RenderClient.Module;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace RenderClient.Views
{
    /// <summary>
    /// 任务管理: the render jobs of the current zone and the actions on each job.
    /// </summary>
    public partial class TaskManage : UserControl
    {
        private string _zonetag = string.Empty;

        private TaskManageBu tmb = new TaskManageBu();

        /// <summary>
        /// 当前集群的任务列表, replaced on every refresh; PreviewRender reads it on the UI thread.
        /// </summary>
        public ObservableCollection<TaskDataModel> taskData;

        public TaskManage()
        {
            InitializeComponent();
            // Choosing a zone above the grid reloads the list for that zone.
            tblnodetag.Rush += Tblnodetag_Rush;
            constValue.aTimerTaskManage.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            constValue.aTimerTaskManage.Interval = 5000;
            constValue.aTimerTaskManage.Start();
            Task.Factory.StartNew(TaskPageReLoad);
        }

        private void Tblnodetag_Rush(string tag)
        {
            _zonetag = tag;
            TaskPageReLoad();
        }

        /// <summary>
        /// 每隔5秒刷新任务列表; a tick that comes during a reload is skipped.
        /// </summary>
        private int inTimer = 0;
        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            if (Interlocked.Exchange(ref inTimer, 1) == 0)
            {
                TaskPageReLoad();
                Interlocked.Exchange(ref inTimer, 0);
            }
        }

        /// <summary>
        /// 刷新任务列表. Also runs on timer threads, so the list and the grid change on the
        /// Dispatcher. A null answer (an empty list, or no answer after the retries) shows an
        /// empty list.
        /// </summary>
        public void TaskPageReLoad()
        {
            try
            {
                TaskDataModelNotify result = tmb.GetTaskDataByPageIndex(UserMcs.userId, string.Empty, string.Empty, _zonetag);
                ObservableCollection<TaskDataModel> data = new ObservableCollection<TaskDataModel>();
                if (result != null && result.TaskDataModel != null)
                {
                    data = result.TaskDataModel;
                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    taskData = data;
                    dataGridTask.ItemsSource = taskData;
                }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLockLog("刷新任务列表发生异常: " + ex.Message, true);
            }
        }

        /// <summary>
        /// 暂停
        /// </summary>
        private void btnSuspend_Click(object sender, RoutedEventArgs e)
        {
            // A reply holding 401 is a refused token, even after the retry.
            RunTaskAction(sender, uid =>
            {
                string result = tmb.SuspendTask(uid);
                return result != null && result.Contains("401") ? null : result;
            }, "任务已暂停。", "任务暂停失败！");
        }

        /// <summary>
        /// 继续
        /// </summary>
        private void btnResume_Click(object sender, RoutedEventArgs e)
        {
            RunTaskAction(sender, tmb.ResumeTask, "任务已继续。", "任务恢复失败！");
        }

        /// <summary>
        /// 停止
        /// </summary>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("确认要停止任务吗？停止后无法恢复！", "提示", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                return;
            }
            RunTaskAction(sender, tmb.StopTask, "任务已停止。", "任务停止失败！");
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("您确定要删除该任务吗？", "提示", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                return;
            }
            RunTaskAction(sender, tmb.DeleteTask, "任务已删除。", "任务删除失败！");
        }

        /// <summary>
        /// 加速
        /// </summary>
        private void btnAccelerate_Click(object sender, RoutedEventArgs e)
        {
            RunTaskAction(sender, tmb.AccelerateTask, "任务已加速。", "任务加速失败！");
        }

        /// <summary>
        /// Runs a TaskManageBu action on the row's job. Null or empty is a failure, NoBalance (from
        /// resume) shows the balance message, anything else is a success and reloads the list.
        /// </summary>
        private void RunTaskAction(object sender, Func<string, string> action, string okMess, string failMess)
        {
            var task = ((Button)sender).CommandParameter as TaskDataModel;
            if (task == null)
            {
                return;
            }
            try
            {
                string result = action(task.uid);
                if (string.IsNullOrEmpty(result))
                {
                    MessageBox.Show(failMess);
                    return;
                }
                if (result.Equals(constValue.Pmanager.NoBalance))
                {
                    MessageBox.Show("账户余额不足!");
                    return;
                }
                MessageBox.Show(okMess);
                TaskPageReLoad();
            }
            catch (Exception ex)
            {
                MessageBox.Show(failMess);
                LogHelper.WriteLockLog(failMess + ex.Message, true);
            }
        }

        /// <summary>
        /// 预览: the window follows the job in taskData and closes when the job leaves the list.
        /// </summary>
        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            var task = ((Button)sender).CommandParameter as TaskDataModel;
            if (task == null)
            {
                return;
            }
            PreviewRender preview = new PreviewRender(this, task.uid, ComMethods.ZoneTagState);
            preview.Owner = Window.GetWindow(this);
            preview.Show();
        }

        /// <summary>
        /// 错误日志
        /// </summary>
        private void btnErrorLog_Click(object sender, RoutedEventArgs e)
        {
            var task = ((Button)sender).CommandParameter as TaskDataModel;
            if (task == null)
            {
                return;
            }
            try
            {
                ErrorLogInfo errorLog = new ErrorLogInfo(task);
                errorLog.Owner = Window.GetWindow(this);
                errorLog.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show("获取错误日志发生异常!");
                LogHelper.WriteLockLog("获取错误日志发生异常: " + ex.Message, true);
            }
        }
    }
}
