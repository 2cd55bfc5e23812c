/*
 * Holds process-wide static state: a cache of downloadable results and the current render list,
 * plus conversions between download status codes, Chinese labels and background colours.
 * FilterTaskToResult keeps the tasks that are completed, failed or stopped. It maps each one to a
 * ResultDataModel in the not-downloaded state and replaces EnableDownloadDb with the new list.
 * ConvertStatus and ConvertStatusValue are inverses over four codes, and ConvertBackground accepts
 * either form.
 */
using model.APi;
using model.ResultModel;
using model.TaskModel;
using RenderClient.Business;
using RenderClient.Module;
using RenderClient.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace RenderClient.com
{
    /// <summary>
    /// 上下文
    /// </summary>
    public class Context
    {
        #region 私有变量

        /// <summary>
        /// 可下载数据缓存
        /// </summary>
        private static List<ResultDataModel> _EnableDownloadDb;

        /// <summary>
        /// 当前渲染数据库(渲染单)
        /// </summary>
        private static ObservableCollection<DedLineRM> _DataSource;
        #endregion

        #region 共用的方法
        /// <summary>
        /// 过滤任务转为渲染结果和已渲染结果
        /// </summary>
        /// <param name="sourceData"></param>
        public static void FilterTaskToResult(List<TaskDataModel> sourceData)
        {
            // Statuses are compared with enum member names as strings, such as
            // "QTASK_STATUS_COMPLETED", so a task matches only if its status text equals a name
            // exactly.
            var rendered = sourceData.FindAll(x => (x.status == RenderTaskStatus.QTASK_STATUS_COMPLETED.ToString() || x.status == RenderTaskStatus.QTASK_STATUS_FAILED.ToString() || x.status == RenderTaskStatus.QTASK_STATUS_STOPED.ToString()));
            List<ResultDataModel> result = new List<ResultDataModel>();
            foreach (var item in rendered)
            {
                ResultDataModel data = new ResultDataModel();
                data.job_id = item.uid;
                data.jobName = item.taskname;
                data.fileName = "kkk";
                data.begin = string.Empty;
                data.curentline = "0";
                data.totalLength = "0";
                data.progress = "0%";
                data.end = string.Empty;
                data.loadUrl = string.Empty;
                data.money = item.cost;
                // Every result starts as "-1", meaning not downloaded, and the label and colour
                // are derived from that same code.
                data.statusValue = "-1";
                data.status = ConvertStatus("-1");
                data.startBackground = ConvertBackground("-1");
                // create_time is read as seconds since the Unix epoch.
                data.start_time = ConvertDateTime(item.create_time);
                data.is_old = item.is_old;
                result.Add(data);
            }
            // The whole cache is replaced, not merged, and a null sourceData throws before this
            // point.
            _EnableDownloadDb = result;
        }
        private static string ConvertDateTime(string time)
        {
            // The epoch is shifted to local time before the seconds are added, so "3600" becomes
            // one hour after local midnight on 1970-01-01. Empty or non-numeric text makes
            // long.Parse throw.
            DateTime dateTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)); //获取当前时区的时间                 
            return dateTime.AddSeconds(long.Parse(time)).ToString();
        }
        /// <summary>
        /// 获取当前可下载文件
        /// </summary>
        public static List<ResultDataModel> EnableDownloadDb
        {
            // This stays null until FilterTaskToResult has run once.
            get => _EnableDownloadDb;
        }
        /// <summary>
        ///当前渲染文件缓存
        /// </summary>
        public static ObservableCollection<DedLineRM> DataSource
        {
            get => _DataSource;
            set => _DataSource = value;
        }
        /// <summary>
        /// 状态转换 转中文
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static string ConvertStatus(string status)
        {
            // Codes other than -1, 0, 1 and 2 are returned unchanged, and a null status throws on
            // Equals.
            string newStatus = status;
            if (newStatus.Equals("-1"))
            {
                newStatus = "未下载";
            }
            else if (newStatus.Equals("0"))
            {
                newStatus = "暂停";
            }
            else if (newStatus.Equals("1"))
            {
                newStatus = "下载中";
            }
            else if (newStatus.Equals("2"))
            {
                newStatus = "完成";
            }
            return newStatus;
        }
        /// <summary>
        /// 转状态值
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static string ConvertStatusValue(string status)
        {
            // This reverses ConvertStatus; unrecognised labels are returned unchanged.
            string newStatus = status;
            if (newStatus.Equals("未下载"))
            {
                newStatus = "-1";
            }
            else if (newStatus.Equals("暂停"))
            {
                newStatus = "0";
            }
            else if (newStatus.Equals("下载中"))
            {
                newStatus = "1";
            }
            else if (newStatus.Equals("完成"))
            {
                newStatus = "2";
            }
            return newStatus;
        }

        /// <summary>
        /// status
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static string ConvertBackground(string status)
        {
            // Unrecognised input yields an empty string. Paused ("0") and not-downloaded ("-1")
            // share the startF1 colour.
            string backgroundColor = string.Empty;
            if (status.Equals("2") || status.Equals("完成"))
            {
                backgroundColor = RenderClient.Module.constValue.start2;
            }
            else if (status.Equals("1") || status.Equals("下载中"))
            {
                backgroundColor = RenderClient.Module.constValue.start1;
            }
            else if (status.Equals("0") || status.Equals("暂停"))
            {
                backgroundColor = RenderClient.Module.constValue.startF1;
            }
            else if (status.Equals("-1") || status.Equals("未下载"))
            {
                backgroundColor = RenderClient.Module.constValue.startF1;
            }
            return backgroundColor;

        }
        #endregion

    }
    #region 渲染任务状态枚举
    /// <summary>
    /// FilterTaskToResult matches tasks by these member names, so renaming a member changes which
    /// tasks are matched.
    /// </summary>
    public enum RenderTaskStatus
    {
        QTASK_STATUS_NEW,
        QTASK_STATUS_QUEUE,
        QTASK_STATUS_RENDERING,
        QTASK_STATUS_SUSPENDED,
        QTASK_STATUS_STOPED,
        QTASK_STATUS_FAILED,
        QTASK_STATUS_PENDING,
        QTASK_STATUS_UNKNOWN,
        QTASK_STATUS_COMPLETED
    }

    #endregion

}
