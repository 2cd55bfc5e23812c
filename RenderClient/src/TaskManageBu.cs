/*
 * Wraps Billing calls that submit and control cloud render and transcode tasks. Submission looks
 * up the local FileModel record, takes the uploaded file name from it and passes it with the scene
 * path to Billing in a Hashtable under fileDir and filename. Control by fileID sends
 * UserMcs.userId and UserMcs.token; when the reply shows failure the token is refreshed with
 * CreateToken and the call is made once more, and a second failure is logged. Replies are parsed
 * with ComMethods.ScriptDeserialize and replaced with null when the expected code or notification
 * is absent.
 */
using Newtonsoft.Json.Linq;
using RenderClient.Module;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Data;
using System.Linq;
using model.TaskModel;

namespace RenderClient
{
    public class TaskManageBu
    {
        ScenariosAnalysisBu sabu = new ScenariosAnalysisBu();
        /// <summary>
        /// 云端转码任务提交
        /// </summary>
        /// <returns></returns>
        public string PostPrTask(UploadM wm)
        {
            string strResult = "";
            Hashtable ht = new Hashtable();
            // The record is keyed by both file name and fxbegin, and only the first returned row
            // is used.
            FileModel _file = new FileModel { Filename = wm.name, fxbegin = wm.fxbegin };
            DataTable dt = _file.SelectAllCol();
            // With no matching record or an empty upload name, no request is sent and an empty
            // string is returned.
            if (dt.Rows.Count > 0)
            {
                string upFileName = Convert.ToString(dt.Rows[0]["uploadfilename"]);//上传到服务器的名称
                if (!string.IsNullOrEmpty(upFileName))
                {
                    // When isskip is 1, the type stored in the record replaces the caller's type,
                    // and Billing sees that stored value through wm.
                    if (wm.isskip == "1")
                    {
                        wm.type = dt.Rows[0]["type"]?.ToString();
                    }

                    // The Hashtable is new for each call, so Add cannot meet an existing key.
                    ht.Add("fileDir", upFileName);

                    string networkstate = wm.type;
                    ht.Add("filename", wm.maormbpath);

                    

                    Billing bill = new Billing();
                    // The transcode submission keeps the local record whatever Billing returns,
                    // unlike PostTask.
                    strResult = bill.PostPrTask(ht, wm);
                    
                }
            }
            return strResult;
        }
        /// <summary>
        /// 云端渲染任务提交
        /// </summary>
        /// <returns></returns>
        public string PostTask(UploadM wm)
        {
            string strResult = "";
            Hashtable ht = new Hashtable();
            FileModel _file = new FileModel { Filename = wm.name, fxbegin = wm.fxbegin };
            DataTable dt = _file.SelectAllCol();
            if (dt.Rows.Count > 0)
            {
                string upFileName = Convert.ToString(dt.Rows[0]["uploadfilename"]);//上传到服务器的名称
                if (!string.IsNullOrEmpty(upFileName))
                {
                    ht.Add("fileDir", upFileName);

                    string networkstate = wm.type;
                    ht.Add("filename", wm.maormbpath);
                    Billing bill = new Billing();
                    strResult = bill.PostTask(ht, wm);
                    // Only a reply equal to constValue.PostTaskRequest removes the local record;
                    // any other reply leaves it in place.
                    if (strResult.Equals(constValue.PostTaskRequest))
                    {
                        _file.DeleteFileName(wm);
                    }
                }
            }
            return strResult;
        }
        /// <summary>
        /// 任务暂停
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public string PostTaskStop(Hashtable ht)
        {
            FileModel _file = new FileModel { Filename = Convert.ToString(ht["job_id"]) };
            Billing bill = new Billing();
            // Billing's reply is returned as is; unlike the fileID methods below, there is no
            // token refresh or retry.
            return bill.PostTaskStop(ht);
        }
        /// <summary>
        /// 任务加速
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public string PostTaskUpSize(Hashtable ht)
        {
            FileModel _file = new FileModel { Filename = Convert.ToString(ht["job_id"]) };
            Billing bill = new Billing();
            return bill.PostTaskUpSize(ht);
        }
        /// <summary>
        /// 任务继续
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public string PostTaskContinue(Hashtable ht)
        {
            FileModel _file = new FileModel { Filename = Convert.ToString(ht["job_id"]) };
            Billing bill = new Billing();
            return bill.PostTaskContinue(ht);
        }
        /// <summary>
        /// 取消任务
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public string PostTaskFailed(Hashtable ht)
        {
            FileModel _file = new FileModel { Filename = Convert.ToString(ht["job_id"]) };
            Billing bill = new Billing();
            return bill.PostTaskFailed(ht);
        }
        public void PostDropRendJob(Hashtable ht)
        {
            FileModel _file = new FileModel { Filename = Convert.ToString(ht["job_id"]) };
            Billing bill = new Billing();
            // Billing's result is discarded, so callers get no indication of success.
            bill.PostDropRendJob(ht);
        }
        /// <summary>
        /// 根据指定页码获取任务列表数据
        /// </summary>
        /// <param name="pageIndex">指定获取的页码</param>
        /// <param name="pageSize">每页数据量</param>
        /// <returns>任务抽象类对象</returns>
        public TaskDataModelNotify GetTaskDataByPageIndex(string username, string pageIndex, string pageSize, string zoneTag)
        {
            // An empty or null zoneTag falls back to ComMethods.ZoneTagState.
            if (string.IsNullOrEmpty(zoneTag))
            {
                zoneTag = ComMethods.ZoneTagState;
            }
            Billing bill = new Billing();
            TaskDataModelNotify notify = new TaskDataModelNotify();
            int count = 0;
            string strResult = string.Empty;
            try
            {
                // An exception here is swallowed and leaves strResult empty, which sends control
                // into the retry loop below.
                strResult = bill.GetQueryTaskList(username, pageIndex, pageSize, zoneTag);
            }
            catch (Exception e)
            {
            }
            // Each pass refreshes the token and queries again. Passes with count 1 to 3 continue
            // regardless, and a non-empty reply breaks out at the top. If the fourth retry is
            // still empty, null is returned. An exception during a retry returns the empty,
            // non-null notify object instead.
            while (true)
            {
                if (!string.IsNullOrEmpty(strResult))
                {
                    break;
                }
                else
                {
                    try
                    {
                        bill.CreateToken();
                        strResult = bill.GetQueryTaskList(username, pageIndex, pageSize, zoneTag);
                        ++count;
                        if (count <= 3 || !string.IsNullOrEmpty(strResult)) continue;
                        notify = null;
                    }
                    catch(Exception e)
                    { }
                    return notify;
                }
            }
            try
            {
                // This exact reply text marks an empty list and yields null, the same value as a
                // failed fetch.
                if (strResult == "{\"notification\":\"Qtask list is empty\"}")
                {
                    notify = null;
                }
                else
                {
                    // Keeps the span from the first [ to the last ] inclusive, e.g.
                    // {"data":[{..}]} becomes [{..}]. With no [ the Substring throws, the catch
                    // swallows it, and notify is returned without task data.
                    strResult = strResult.Substring(strResult.IndexOf("["), (strResult.LastIndexOf("]") - strResult.IndexOf("[") + 1));
                    List<TaskDataModel> details = ComMethods.JsonDeserializeMethod<TaskDataModel>(strResult);
                    // An empty array leaves notify.TaskDataModel as it was.
                    if (details.Count > 0)
                    {
                        notify.TaskDataModel = new ObservableCollection<TaskDataModel>(details);
                    }
                }
            }
            catch (Exception e)
            {
            }
            
            // Callers must handle three outcomes: null, a notify with tasks, or a notify whose
            // TaskDataModel was never set.
            return notify;
        }

        /// <summary>
        /// 暂停任务
        /// </summary>
        /// <param name="fileID"></param>
        /// <returns></returns>
        public String SuspendTask(String fileID)
        {
            Billing b = new Billing();
            string strResult = b.SuspendTaskbyFileID(fileID,UserMcs.userId, UserMcs.token);
            // Null, or any reply containing 401 anywhere, counts as failure. The token is
            // refreshed before the retry, which re-reads UserMcs.token. A second failure is
            // logged, and that failing reply is still returned.
            if(strResult == null || strResult.Contains("401"))
            {
                b.CreateToken();
                strResult = b.SuspendTaskbyFileID(fileID,UserMcs.userId, UserMcs.token);
                if (strResult == null || strResult.Contains("401"))
                {
                    com.LogHelper.WriteLockLog("任务暂停失败.", true);
                }
            }
            return strResult;
        }

        /// <summary>
        /// 恢复任务
        /// </summary>
        /// <param name="fileID"></param>
        /// <returns></returns>
        public String ResumeTask(String fileID)
        {
            Billing b = new Billing();
            string strResult = b.ResumeTaskbyFileID(fileID,UserMcs.userId, UserMcs.token);
            // Only null triggers the retry here, and the retried reply is returned without the
            // code check below.
            if (strResult == null)
            {
                b.CreateToken();
                strResult = b.ResumeTaskbyFileID(fileID,UserMcs.userId, UserMcs.token);
                if (strResult == null)
                {
                    com.LogHelper.WriteLockLog("任务恢复失败.", true);
                }
            }
            else
            {
                ComMethods comMethods = new ComMethods();
                var dto = comMethods.ScriptDeserialize<System.Collections.Hashtable>(strResult);
                // Code 0 keeps the raw reply, code -3 is mapped to constValue.Pmanager.NoBalance,
                // and any other code becomes null.
                if (!dto["code"].ToString().Equals("0"))
                {
                    if (dto["code"].ToString().Equals("-3"))
                    {
                        strResult = constValue.Pmanager.NoBalance;
                    }
                    else
                    {
                        strResult = null;
                    }
                }
            }
            return strResult;
        }
        /// <summary>
        /// 停止任务
        /// </summary>
        /// <param name="fileID"></param>
        /// <returns></returns>
        public String StopTask(String fileID)
        {
            Billing b = new Billing();
            ComMethods comMethods = new ComMethods();
            string strResult = b.StopTaskbyFileID(fileID,UserMcs.userId, UserMcs.token);
            if (strResult == null)
            {
                // CreateToken must run before the second call, which reads UserMcs.token afresh.
                b.CreateToken();
                strResult = b.StopTaskbyFileID(fileID,UserMcs.userId, UserMcs.token);
                if (strResult == null)
                {
                    com.LogHelper.WriteLockLog("任务停止失败.", true);
                }
            }
            else
            {
                var dto = comMethods.ScriptDeserialize<System.Collections.Hashtable>(strResult);
                // The value read under the key notefication must match this text exactly for the
                // reply to be kept; anything else becomes null.
                if (!dto["notefication"].Equals("Qtask is stoped."))
                {
                    strResult = null;
                }
            }
            return strResult;
        }
        /// <summary>
        /// 删除任务
        /// </summary>
        /// <param name="fileID"></param>
        /// <returns></returns>
        public String DeleteTask(String fileID)
        {
            Billing b = new Billing();
            string strResult = b.DeleteTaskbyFileID(fileID,UserMcs.userId, UserMcs.token);
            if (strResult == null)
            {
                b.CreateToken();
                strResult = b.DeleteTaskbyFileID(fileID,UserMcs.userId, UserMcs.token);
                if (strResult == null)
                {
                    com.LogHelper.WriteLockLog("任务删除失败.", true);
                }
            }
            else
            {
                ComMethods comMethods = new ComMethods();
                var dto = comMethods.ScriptDeserialize<System.Collections.Hashtable>(strResult);
                // This is a substring match, unlike the exact match in StopTask, and the retried
                // reply on the null path skips this check.
                if (!dto["notefication"].ToString().Contains("Qtask is deleted"))
                {
                    strResult = null;
                }
            }
            return strResult;
        }

        /// <summary>
        /// 任务加速
        /// </summary>
        /// <param name="fileID"></param>
        /// <returns></returns>
        public String AccelerateTask(String fileID)
        {
            Billing b = new Billing();
            string strResult = b.AccelerateTaskbyFileID(fileID,UserMcs.userId, UserMcs.token);
            if(strResult==null)
            {
                b.CreateToken();
                strResult = b.AccelerateTaskbyFileID(fileID,UserMcs.userId, UserMcs.token);
                if (strResult == null)
                {
                    com.LogHelper.WriteLockLog("任务加速失败.", true);
                }
            }
            else
            {
                ComMethods comMethods = new ComMethods();
                var dto = comMethods.ScriptDeserialize<System.Collections.Hashtable>(strResult);
                // Replies without this phrase under notefication become null; as in the other
                // methods, the retry path returns its reply unchecked.
                if (!dto["notefication"].ToString().Contains("Accelerating qtask"))
                {
                    strResult = null;
                }
            }
            return strResult;
        }
    }
}
