/*
 * Abstract base for the client's calls to the render platform's web API: account balance, job
 * lists, job submission and job control. Each call builds its request from the user id and token
 * in Module.UserMcs and a base address in constValue.DedLine. Some calls get a new token, through
 * CreateToken or a new Billing, and retry once when the reply is empty or rejected. Submission
 * runs QRender, then ConvertSendMessage. That builds a task from locally stored settings, posts it
 * for scenario analysis and, on an OK reply, posts a render request. CheckUser's balance check
 * gates preview, submit and continue. Most methods return raw response text and signal failure
 * with null, "" or a constant string.
 */
using model;
using model.APi;
using Newtonsoft.Json;
using RenderClient.com;
using RenderClient.Module;
using RestSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace RenderClient
{
    // 平台工作，提供token等接口。
    public abstract class Pmanager
    {
        private ComMethods cm = new ComMethods();

        /// <summary>
        /// Called by GetTaskAll when the job list request is rejected or returns "err", before the
        /// single retry; it must leave a usable token in Module.UserMcs.token.
        /// </summary>
        public abstract void CreateToken();
        /// <summary>
        ///检查token是否过期
        /// </summary>
        /// <returns></returns>
        public abstract bool CheckToken();

        /// <summary>
        /// Posts to the account-info endpoint with the token and userid headers and deserializes
        /// the reply body into a Hashtable. GetByUserId treats an empty table as an expired token
        /// and a null result as a failure.
        /// </summary>
        public Hashtable InitGetMoney()
        {
            RestClient client = new RestClient(constValue.DedLine + constValue.getAccountInfo);
            RestRequest request = new RestRequest(Method.POST);
            request.AddHeader("token", Module.UserMcs.token);
            request.AddHeader("userid", Module.UserMcs.userId);
            string jsonString = client.Execute(request).Content;
            ComMethods cm = new ComMethods();
            return cm.ScriptDeserialize<Hashtable>(jsonString);
        }

        /// <summary>
        /// 根据当前用户查询信息
        /// </summary>
        /// <returns></returns>
        public ByUserIdRM GetByUserId()
        {
            // An empty, non-null table is taken as a rejected token: a token is made through a new
            // Billing and the query runs once more. A null table skips the retry and falls to the
            // failure branch below.
            Hashtable ht = InitGetMoney();
            if (ht != null && ht.Count <= 0)
            {
                new Billing().CreateToken();
                ht = InitGetMoney();
            }

            // A null table after the optional retry is logged and reported as null. CheckUser
            // treats that as "allow".
            if (ht == null)
            {
                LogHelper.WriteLockLog("主界面获取数据发生失败!", true);
                return null;
            }

            // Only balance, quantum-coin balance and user id are filled in, from the "cash" and
            // "virtualMoney" keys. Missing keys become empty strings through Convert.ToString.
            ByUserIdRM info = new ByUserIdRM();
            if (ht != null)
            {
                info.data.balance = Convert.ToString(ht["cash"]);
                info.data.quantumcoinsBalance = Convert.ToString(ht["virtualMoney"]);
                info.data.userUuid = Module.UserMcs.userId;
            }

            return info;
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        public bool GetUserInfo()
        {
            // Copies the logged-in user id into the shared user model and makes the split save
            // path user-specific. Any exception in doing so yields false.
            try
            {
                constValue.usrm.LIST.People.id = Module.UserMcs.userId;
                // Appends on every call. With id "7", two calls turn "base/" into "base/7/7/", so
                // this should run once per login.
                constValue.splitSavePath = constValue.splitSavePath + constValue.usrm.LIST.People.id + "/";
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 根据条件获取任务
        /// </summary>
        /// <param name="type">0：渲染中，1：渲染完成</param>
        /// <param name="pageCount">一页的记录数</param>
        /// <param name="page">查询的页码</param>
        /// <returns></returns>
        public PagingGdM GetTaskAll(int type, int pageCount, int page = 1)
        {
            PagingGdM jobPage = new PagingGdM();
            HttpRequest req = new HttpRequest();
            String url = constValue.DedLine + constValue.refreshJobList;
            string body = "";
            // Type 0 asks for jobs in the active states (rendering, queued, paused, awaiting
            // payment) with PagMaxCount per page. Any other type asks for finished or stopped jobs
            // with PagCount per page. The page number goes in unquoted and the page size as a
            // quoted string.
            if (type == 0)
            {
                body = "{\"source\":\"client\",\"username\": \"" + Module.UserMcs.userId + "\",\"curPage\":" + page + ",\"perPage\":\"" + constValue.PagMaxCount + "\",\"jobStatus\":\"渲染中,队列中,暂停,待付费\"}";
            }
            else
            {
                body = "{\"source\":\"client\",\"username\": \"" + Module.UserMcs.userId + "\",\"curPage\":" + page + ",\"perPage\":\"" + constValue.PagCount + "\",\"jobStatus\":\"完成,停止\"}";
            }
            // The first attempt passes 8000 as the request timeout. The retry below uses
            // HttpRequest's default.
            string data = req.Invoke("POST", url, body, 8000);
            // An INVALID_TOKEN reply or the literal "err" triggers one token refresh and one retry
            // with the same body. Any other reply is used as is.
            if (data == constValue.INVALID_TOKEN || data.Equals("err"))
            {
                CreateToken();
                data = req.Invoke("POST", url, body);
            }
            // Null, empty or "err" after the retry gives a null page. Callers must check for null
            // before using the result.
            if (!string.IsNullOrEmpty(data) && !data.Equals("err"))
            {
                jobPage = ComMethods.DedlineTaskConvert(data, type);
            }
            else
            {
                jobPage = null;
            }
            // Finished-job rows get their start column set to the "not downloaded" label.
            // Active-job rows keep whatever DedlineTaskConvert produced.
            if (type == 1 && jobPage != null)
            {
                foreach (var item in jobPage.DedLineRM)
                {
                    item.start = "未下载";
                }
            }
            return jobPage;
        }

        /// <summary>
        /// 发送任务
        /// </summary>
        /// <returns></returns>
        public static string QRender(string fileDir, UploadM wm, int rendertype, bool preTask, string pr)
        {
            ComMethods cm = new ComMethods();
            RestClient client = new RestClient(constValue.DedLine + constValue.PostpreRending);
            RestRequest request = new RestRequest(Method.POST);
            // rendertype is passed into ConvertSendMessage but is not read there. The render type
            // the server sees comes from preTask alone: preview sends 0 and submit sends 1.
            string data = ConvertSendMessage(fileDir, wm, preTask, rendertype, pr);
            // "0" is ConvertSendMessage's code for both posts succeeding. Only a full submit, not
            // a preview, then deletes the local working folders of the upload.
            if (data.Equals("0") && !preTask)
            {
                ClearOldFile(wm);
            }
            return data;
        }

        /// <summary>
        /// 提交场景分析并发送渲染任务
        /// </summary>
        /// <returns></returns>
        private static string ConvertSendMessage(string fileid, UploadM wm, bool preTask, int rendertype, string pr)
        {
            // Returns "0" when analysis and render request both succeed. It returns "" when no
            // stored setting exists or any step throws. Otherwise it returns the analysis reply's
            // notification text, which is "OK" when analysis passed but the render request did not
            // report success.
            try
            {
                TaskM task = new TaskM();
                // Stored page settings are looked up by file name and fxbegin. Only the first row
                // is used, and its "value" column holds a JSON LogPageSetting.
                DataTable filetable = new LogPageSetting() { filename = wm.name, begin = wm.fxbegin }.Select();
                ComMethods cm = new ComMethods();
                DataTable dataAll = new DataTable();

                FileModel file = new FileModel();
                file.Filename = wm.name;
                file.fxbegin = wm.fxbegin;
                ApplicationM application = new ApplicationM();
                // The file record must exist: Rows[0] throws if the table is empty, and the catch
                // turns that into "".
                dataAll = file.SelectAllCol();
                string filePath = Convert.ToString(dataAll.Rows[0]["path"]);
                string type = Convert.ToString(dataAll.Rows[0]["type"]);
                LightRenderModel lightM = new LightRenderModel();

                string savepath = Path.GetDirectoryName(filePath);
                // Drops as many trailing characters as constValue.zipdic is long from the file's
                // directory. If zipdic has 4 characters, a 20-character directory becomes its
                // first 16, which is assumed to be the upload's base folder.
                savepath = savepath.Substring(0, (savepath.Length - (constValue.zipdic.Length)));
                string applicationpath;
                if (Convert.ToInt32(type) == 0)
                {
                    applicationpath = savepath + Path.DirectorySeparatorChar + constValue.applications;
                }
                else
                {
                    applicationpath = savepath + Path.DirectorySeparatorChar + constValue.settings;
                }

                // Everything below about software, plugins, cameras, layers, frames and size comes
                // from the stored page setting, not from files on disk.
                if (filetable.Rows.Count > 0)
                {
                    JavaScriptSerializer jss = new JavaScriptSerializer();
                    string value = Convert.ToString(filetable.Rows[0]["value"]);
                    LogPageSetting lpsm = jss.Deserialize<LogPageSetting>(value);
                    lightM = lpsm.LightRenderModel;
                    task.fileid = fileid;
                    task.analysisfile = wm.maormbpath;
                    // Slave count is the stored cpu value; a non-numeric value throws and the
                    // method returns "".
                    task.slaves = Convert.ToInt32(lpsm.cpu);
                    TaskApplicationsM taskApplicationM = new TaskApplicationsM();
                    Hashtable softwareconfig = new Hashtable();
                    if (Convert.ToInt32(type) == 0)
                    {
                        softwareconfig.Add("softwarename", "maya");
                    }
                    else
                    {
                        softwareconfig.Add("softwarename", "3dsMax");
                    }
                    // Version is the second space-separated word of the stored version string, so
                    // "App 2020" sends "2020". A version without a space throws.
                    softwareconfig.Add("version", lpsm.Version.Split(' ')[1]);
                    taskApplicationM.softwareconfig = softwareconfig;
                    List<Hashtable> vals = new List<Hashtable>();
                    // Each plugin entry is "name version". The first word becomes plugin_name and
                    // the second becomes plugin_version; later words are ignored, and an entry
                    // with no space throws.
                    foreach (var item in lpsm.PlugIn)
                    {
                        Hashtable val = new Hashtable();
                        val.Add("plugin_name", item.Split(' ')[0]);
                        val.Add("plugin_version", item.Split(' ')[1]);
                        vals.Add(val);
                    }

                    taskApplicationM.pluginconfig = vals;
                    task.applications = taskApplicationM;

                    TaskSettingM taskSettingM = new TaskSettingM();
                    TaskRenderCameraM taskRenderCameraM = new TaskRenderCameraM();
                    List<string> cameras = new List<string>();
                    // renderCameras is set inside the loop, so an empty Scene list leaves it
                    // unassigned on the camera config. The layer loop below behaves the same way.
                    foreach (string item in lpsm.Scene)
                    {
                        cameras.Add(item);
                        taskRenderCameraM.renderCameras = cameras;
                    }
                    taskSettingM.cameraconfig = taskRenderCameraM;

                    TasklayersM tasklayerM = new TasklayersM();
                    List<string> layers = new List<string>();
                    foreach (string item in lpsm.Layer)
                    {
                        layers.Add(item);
                        tasklayerM.renderLayers = layers;
                    }
                    taskSettingM.layers = tasklayerM;

                    // Start, end and step are copied straight from the stored Frame object. No
                    // parsing or range check is done here.
                    TaskframesrangeconfigM taskframesrangeconfigM = new TaskframesrangeconfigM();
                    taskframesrangeconfigM.startFrame = lpsm.Frame.Begin;
                    taskframesrangeconfigM.endFrame = lpsm.Frame.End;
                    taskSettingM.framesrangeconfig = taskframesrangeconfigM;
                    taskSettingM.framesoffset = lpsm.Frame.FrameSpace;

                    // Width and height come from the stored With and Hight fields as they stand.
                    outputwidthheightM outputwidthheightM = new outputwidthheightM();
                    outputwidthheightM.width = lpsm.With;
                    outputwidthheightM.height = lpsm.Hight;
                    taskSettingM.outputwidthheight = outputwidthheightM;


                    taskSettingM.renderer = lpsm.renderer;
                    task.settings = taskSettingM;
                }
                else
                {
                    // With no stored page setting for this file and begin, nothing is sent and
                    // the empty failure string is returned.
                    return "";
                }
                // Scenario analysis is the first of two posts. The render request is sent only if
                // this one replies "OK".
                RestClient clientS = new RestClient(constValue.DedLine + constValue.PostScenarioAnalysis);
                RestRequest requestS = new RestRequest(Method.POST);
                // Type 0 sends the whole TaskM through ScriptSerialize. Other types send a
                // hand-shaped Newtonsoft object that also carries light-render options.
                if (Convert.ToInt32(type) == 0)
                {
                    // With isskip set to "1", the analysis file sent is the upload's filetypename
                    // instead of the path set from maormbpath above.
                    if (dataAll.Rows[0]["isskip"].ToString().Equals("1"))
                    {
                        task.analysisfile = wm.filetypename;
                    }
                    requestS.AddParameter("sss", cm.ScriptSerialize<TaskM>(task), ParameterType.RequestBody);
                }
                else
                {
                    // Three payload shapes are built here, and they differ only in analysisfile
                    // and in whether region parameters are added. Fields added to one must be
                    // mirrored in the others.
                    string datadmax = string.Empty;
                    if (dataAll.Rows[0]["isskip"].ToString().Equals("1"))
                    {
                        datadmax = JsonConvert.SerializeObject(new
                        {
                            fileid = task.fileid,
                            analysisfile = wm.filetypename,
                            applications = new
                            {
                                softwareconfig = task.applications.softwareconfig,
                                pluginconfig = task.applications.pluginconfig,
                                lightRenderM = new
                                {
                                    blockrendering = lightM.blockrendering,
                                    rendertype = lightM.rendertype,
                                    photonswidth = lightM.photonswidth,
                                    photonsheight = lightM.photonsheight
                                },
                                outputformaty = lightM.outputformaty
                            },
                            settings = task.settings,
                            slaves = task.slaves
                        });
                    }
                    else
                    {
                        // The file row's "setting" column is parsed as dynamic JSON. A null or
                        // malformed value throws, and the catch returns "".
                        dynamic json = JsonConvert.DeserializeObject<dynamic>(dataAll.Rows[0]["setting"]?.ToString());
                        // RegionRendering equal to "0" means the whole frame is rendered. Any
                        // other value adds region rendering parameters.
                        bool wholeFrame = json.RegionRendering == "0";
                        if (wholeFrame)
                        {
                            datadmax = JsonConvert.SerializeObject(new
                            {
                                fileid = task.fileid,
                                analysisfile = task.analysisfile,
                                applications = new
                                {
                                    softwareconfig = task.applications.softwareconfig,
                                    pluginconfig = task.applications.pluginconfig,
                                    lightRenderM = new
                                    {
                                        blockrendering = lightM.blockrendering,
                                        rendertype = lightM.rendertype,
                                        photonswidth = lightM.photonswidth,
                                        photonsheight = lightM.photonsheight
                                    },
                                    outputformaty = lightM.outputformaty
                                },
                                settings = task.settings,
                                slaves = task.slaves
                            });
                        }
                        else
                        {
                            // Region fields are copied into extra_parameters exactly as the stored
                            // JSON holds them, under camel-cased names.
                            var r_type = json.RegionType;
                            var r_pad = json.RegionPadding;
                            var r_left = json.RegionLeft;
                            var r_right = json.RegionRight;
                            var r_top = json.regionTop;
                            var r_bottom = json.RegionBottom;
                            var r_parameter = new
                            {
                                regionType = r_type,
                                regionPadding = r_pad,
                                regionLeft = r_left,
                                regionRight = r_right,
                                regionTop = r_top,
                                regionBottom = r_bottom
                            };

                            // Same as the whole-frame payload plus extra_parameters inside
                            // applications.
                            datadmax = JsonConvert.SerializeObject(new
                            {
                                fileid = task.fileid,
                                analysisfile = task.analysisfile,
                                applications = new
                                {
                                    extra_parameters = r_parameter,
                                    softwareconfig = task.applications.softwareconfig,
                                    pluginconfig = task.applications.pluginconfig,
                                    lightRenderM = new
                                    {
                                        blockrendering = lightM.blockrendering,
                                        rendertype = lightM.rendertype,
                                        photonswidth = lightM.photonswidth,
                                        photonsheight = lightM.photonsheight
                                    },
                                    outputformaty = lightM.outputformaty
                                },
                                settings = task.settings,
                                slaves = task.slaves
                            });
                        }
                    }

                    // Every branch puts the serialized task in the request body, not in a form
                    // field.
                    requestS.AddParameter("sss", datadmax, ParameterType.RequestBody);
                }

                requestS.AddHeader("token", Module.UserMcs.token);
                requestS.AddHeader("userid", Module.UserMcs.userId);

                // Timeout in milliseconds. A timed-out request yields empty content,
                // deserialization then fails, and the method returns "".
                clientS.Timeout = 5000;
                string buffer = clientS.Execute(requestS).Content;
                // The analysis reply must be JSON with a "notification" key; its text becomes the
                // return value unless the render post below succeeds.
                string notification = Convert.ToString(cm.ScriptDeserialize<Hashtable>(buffer)["notification"]);
                if (notification.Equals("OK"))
                {
                    clientS = new RestClient(constValue.DedLine + constValue.PostpreRending);
                    requestS = new RestRequest(Method.POST);
                    Hashtable ht = new Hashtable();
                    // Preview requests are sent with rendertype 0 and full submissions with 1.
                    if (preTask)
                    {
                        ht.Add("rendertype", 0);
                    }
                    else
                    {
                        ht.Add("rendertype", 1);
                    }
                    ht.Add("fileid", fileid);
                    // The pr string holds up to three comma-separated frames, such as "1,50,100"
                    // from PostPrTask. One, two or three parts are copied in order. With more than
                    // three parts the list is sent empty, and an empty pr sends no prerenderframes
                    // key at all.
                    if (!string.IsNullOrEmpty(pr))
                    {
                        List<string> prerenderFrames = new List<string>();
                        var frames = pr.Split(',');
                        if (frames.Length == 3)
                        {
                            prerenderFrames.Add(frames[0]);
                            prerenderFrames.Add(frames[1]);
                            prerenderFrames.Add(frames[2]);
                        }
                        if (frames.Length == 2)
                        {
                            prerenderFrames.Add(frames[0]);
                            prerenderFrames.Add(frames[1]);
                        }
                        if (frames.Length == 1)
                        {
                            prerenderFrames.Add(frames[0]);
                        }
                        ht.Add("prerenderframes", prerenderFrames);
                    }
                    // The upload's zone tag picks the render node group for the request.
                    ht.Add("node_tag", wm.zonetag);

                    if (ComMethods.fromisck)
                    {
                        // The key-frame string is "start|step". Index 0 becomes startFrame and
                        // index 1 becomes frameStep; a string without '|' sends no key frames.
                        if (ComMethods.keyframearr?.Split('|').Count() > 1)
                        {
                            var arr = ComMethods.keyframearr?.Split('|');
                            ht.Add("ignorecameraframes", JsonConvert.SerializeObject(new { frameStep = arr[1], startFrame = arr[0] }));
                        }
                    }
                    // The render request reuses the same headers as the analysis post but goes to
                    // the PostpreRending endpoint.
                    requestS.AddParameter("sss", cm.ScriptSerialize<Hashtable>(ht), ParameterType.RequestBody);

                    requestS.AddHeader("token", Module.UserMcs.token);
                    requestS.AddHeader("userid", Module.UserMcs.userId);
                    string submitReply = clientS.Execute(requestS).Content;
                    // Only a notification of exactly "success" is turned into the "0" result. Any
                    // other reply leaves notification as "OK".
                    if (cm.ScriptDeserialize<Hashtable>(submitReply)["notification"].Equals("success"))
                    {
                        notification = "0";
                    }
                }
                return notification;
            }
            catch (Exception)
            {
                // Every exception in building, sending or parsing, including a missing record or a
                // malformed stored value, is reported as "".
                return "";
            }

        }


        /// <summary>
        /// Fills taskm from an application JSON file and the stored scene settings, and returns
        /// those settings. Software name comes from appTpye: 0 gives the first name, anything else
        /// the other.
        /// </summary>
        private static SettingM mayaTask(string fileid, UploadM wm, TaskM taskm, string fullPath)
        {
            SettingM settingM;
            //maya类型
            string jsonStrMp = "";
            // The whole file is read into memory and decoded with the system's default ANSI code
            // page before being parsed as an ApplicationM.
            using (FileStream fs = new FileStream(fullPath, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(fs);
                Byte[] bty = new byte[fs.Length];
                br.Read(bty, 0, Convert.ToInt32(fs.Length));
                jsonStrMp = Encoding.Default.GetString(bty);
            }
            JavaScriptSerializer jsm = new JavaScriptSerializer();
            ApplicationM applicationm = jsm.Deserialize<ApplicationM>(jsonStrMp);
            ScenariosAnalysisBu sab = new ScenariosAnalysisBu();
            settingM = sab.DbReadSettings(wm.name, wm.fxbegin);
            taskm.fileid = fileid;
            taskm.analysisfile = wm.maormbpath;
            taskm.slaves = Convert.ToInt32(constValue.cpuCount);
            TaskApplicationsM taskApplicationM = new TaskApplicationsM();
            Hashtable softwareconfig = new Hashtable();
            if (applicationm.appTpye == 0)
            {
                softwareconfig.Add("softwarename", "maya");
            }
            else
            {
                softwareconfig.Add("softwarename", "3dsMax");
            }
            // Version is the first four characters of appVersion, so "2018.5" gives "2018". A
            // shorter string throws.
            softwareconfig.Add("version", applicationm.appVersion.Substring(0, 4));
            taskApplicationM.softwareconfig = softwareconfig;
            List<Hashtable> vals = new List<Hashtable>();
            // Each plugin item is a table of name-to-version pairs, and every pair becomes its own
            // plugin entry.
            foreach (Hashtable item in applicationm.plugins)
            {
                foreach (DictionaryEntry v in item)
                {
                    Hashtable val = new Hashtable();
                    val.Add("plugin_name", v.Key.ToString());
                    val.Add("plugin_version", v.Value.ToString());
                    vals.Add(val);
                }
            }
            taskApplicationM.pluginconfig = vals;
            taskm.applications = taskApplicationM;

            TaskSettingM taskSettingM = new TaskSettingM();
            TaskRenderCameraM taskRenderCameraM = new TaskRenderCameraM();
            List<string> cameras = new List<string>();
            // As in ConvertSendMessage, an empty camera list leaves renderCameras unassigned.
            foreach (string item in settingM.renderCameras)
            {
                cameras.Add(item);
                taskRenderCameraM.renderCameras = cameras;
            }
            taskSettingM.cameraconfig = taskRenderCameraM;

            // frameRange is "start*end*step", so "1*100*2" gives start 1, end 100, offset 2. Fewer
            // than three parts throws.
            string[] fr = settingM.frameRange.Split('*');
            TaskframesrangeconfigM taskframesrangeconfigM = new TaskframesrangeconfigM();
            taskframesrangeconfigM.startFrame = fr[0];
            taskframesrangeconfigM.endFrame = fr[1];
            taskSettingM.framesrangeconfig = taskframesrangeconfigM;
            taskSettingM.framesoffset = fr[2];

            // resolution is "width*height", so "1920*1080" gives 1920 and 1080.
            string[] rs = settingM.resolution.Split('*');
            outputwidthheightM outputwidthheightM = new outputwidthheightM();
            outputwidthheightM.width = rs[0];
            outputwidthheightM.height = rs[1];
            taskSettingM.outputwidthheight = outputwidthheightM;


            taskm.settings = taskSettingM;
            return settingM;
        }

        /// <summary>
        /// Fills taskm from a settings JSON file for the non-zero software type. Unlike the method
        /// above, it keeps the full appVersion, sends wm.name as the analysis file and skips empty
        /// camera names.
        /// </summary>
        private static void dmaxTask(string fileid, UploadM wm, TaskM taskm, string fullPath)
        {
            //3dsMax类型
            FileStream fsmd = new FileStream(fullPath, FileMode.Open, FileAccess.Read);
            BinaryReader brmd = new BinaryReader(fsmd);
            Byte[] btymd = new byte[fsmd.Length];
            brmd.Read(btymd, 0, Convert.ToInt32(fsmd.Length));
            string jsonStrMd = Encoding.Default.GetString(btymd);
            JavaScriptSerializer jsmd = new JavaScriptSerializer();
            SettingsDMaxM dmaxM = jsmd.Deserialize<SettingsDMaxM>(jsonStrMd);
            taskm.fileid = fileid;
            // The analysis file here is the upload's name, not maormbpath.
            taskm.analysisfile = wm.name;
            taskm.slaves = Convert.ToInt32(constValue.cpuCount);

            TaskApplicationsM taskApplicationM = new TaskApplicationsM();
            Hashtable softwareconfig = new Hashtable();
            softwareconfig.Add("softwarename", "3dsMax");
            softwareconfig.Add("version", dmaxM.appVersion);
            taskApplicationM.softwareconfig = softwareconfig;
            List<Hashtable> vals = new List<Hashtable>();
            foreach (Hashtable obj in dmaxM.plugins)
            {
                foreach (DictionaryEntry item in obj)
                {
                    Hashtable val = new Hashtable();
                    val.Add("plugin_name", item.Key.ToString());
                    val.Add("plugin_version", item.Value.ToString());
                    vals.Add(val);
                }
            }
            taskApplicationM.pluginconfig = vals;
            taskm.applications = taskApplicationM;

            //settings
            TaskSettingM taskSettingM = new TaskSettingM();
            TaskRenderCameraM taskRenderCameraM = new TaskRenderCameraM();
            List<string> cameras = new List<string>();
            // Empty camera names are dropped. If every name is empty, renderCameras stays
            // unassigned.
            foreach (string item in dmaxM.renderCameras)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    cameras.Add(item);
                    taskRenderCameraM.renderCameras = cameras;
                }
            }
            taskSettingM.cameraconfig = taskRenderCameraM;

            // Same "start*end*step" and "width*height" layouts as in the method above.
            string[] fr = dmaxM.frameRange.Split('*');
            TaskframesrangeconfigM taskframesrangeconfigM = new TaskframesrangeconfigM();
            taskframesrangeconfigM.startFrame = fr[0];
            taskframesrangeconfigM.endFrame = fr[1];
            taskSettingM.framesrangeconfig = taskframesrangeconfigM;
            taskSettingM.framesoffset = fr[2];

            string[] rs = dmaxM.resolution.Split('*');
            outputwidthheightM outputwidthheightM = new outputwidthheightM();
            outputwidthheightM.width = rs[0];
            outputwidthheightM.height = rs[1];
            taskSettingM.outputwidthheight = outputwidthheightM;
            taskm.settings = taskSettingM;
        }


        private static void ClearOldFile(UploadM wm)
        {
            ///1清楚原文件    2处理字符串
            DataTable dataAll = new DataTable();
            FileModel file = new FileModel();
            file.Filename = wm.name;
            file.fxbegin = wm.fxbegin;
            dataAll = file.SelectAllCol();
            // Nothing is deleted if no file record exists or its stored path is empty.
            if (dataAll.Rows.Count > 0 && !string.IsNullOrEmpty(Convert.ToString(dataAll.Rows[0]["path"])))
            {
                // Deletes the folder holding the stored file first, then the folder found by
                // trimming zipdic's length off that folder path, the same base folder
                // ConvertSendMessage derives.
                string filepath = Path.GetDirectoryName(Convert.ToString(dataAll.Rows[0]["path"]));
                if (Directory.Exists(filepath))
                {
                    DirFile.DeleteFile(filepath, true);
                }
                // The trimmed path is computed from the string alone, so the first deletion does
                // not affect it. Each folder is removed only if it still exists.
                filepath = filepath.Substring(0, (filepath.Length - constValue.zipdic.Length));
                if (Directory.Exists(filepath))
                {
                    DirFile.DeleteFile(filepath, true);
                }
            }
        }

        /// <summary>
        /// 预览任务
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="wm"></param>
        /// <returns></returns>
        public string PostPrTask(Hashtable ht, UploadM wm)
        {
            // Callers must treat the NoBalance constant as a distinct result from QRender's "0" or
            // "".
            if (!CheckUser())
            {
                return constValue.Pmanager.NoBalance;
            }
            string fileDir = Convert.ToString(ht["fileDir"]);
            string filename = Convert.ToString(ht["filename"]);
            string fpathone = constValue.usrm.LIST.People.id + "/" + fileDir + "/" + filename;
            // Non-empty frame fields are joined with commas, so prTop "1", an empty pr and prEnd
            // "100" give "1,100". ConvertSendMessage then sends them as prerenderframes.
            string[] strArr = new[] { wm.prTop, wm.pr, wm.prEnd }.Where(s => !string.IsNullOrEmpty(s)).ToArray();
            var prstr = String.Join(",", strArr);

            string data = "";
            // Only type strings "0" and "1" are submitted as previews. Any other type returns ""
            // without contacting the server.
            if (wm.type.Equals("0"))
            {
                data = QRender(fileDir, wm, 0, true, prstr);
            }
            else if (wm.type.Equals("1"))
            {
                data = QRender(fileDir, wm, 1, true, prstr);
            }
            return data;
        }

        /// <summary>
        /// 提交任务
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="wm"></param>
        /// <returns></returns>
        public string PostTask(Hashtable ht, UploadM wm)
        {
            // Same balance gate as preview: no funds gives NoBalance and nothing is sent.
            if (!CheckUser())
            {
                return constValue.Pmanager.NoBalance;
            }
            ScenariosAnalysisBu sab = new ScenariosAnalysisBu();
            SettingM settingM = sab.DbReadSettings(wm.name, wm.fxbegin);
            // The frame fields of wm are overwritten in place from the stored frame range, one to
            // three values by array length. No settings leaves them untouched.
            if (settingM != null)
            {
                string[] fr = sab.FrameRange(settingM.frameRange);
                if (fr.Length == 3)
                {
                    wm.prTop = fr[0];
                    wm.pr = fr[1];
                    wm.prEnd = fr[2];
                }
                else if (fr.Length == 2)
                {
                    wm.prTop = fr[0];
                    wm.pr = fr[1];
                }
                else if (fr.Length == 1)
                {
                    wm.prTop = fr[0];
                }
            }
            string fileDir = Convert.ToString(ht["fileDir"]);
            string filename = Convert.ToString(ht["filename"]);

            // Submits with an empty frame list, so the render request carries no prerenderframes
            // key, and a "0" result deletes the local working folders.
            return QRender(fileDir, wm, 1, false, "");
        }

        /// <summary>
        /// 暂停任务
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public string PostTaskStop(Hashtable ht)
        {
            // Pauses a job by id. The JSON body is built by concatenation, so job_id and the user
            // id go in unescaped, and the raw reply is returned.
            HttpRequest req = new HttpRequest();
            string url = constValue.DedLine + constValue.PostTaskStop;
            string job_id = Convert.ToString(ht["job_id"]);
            string body = "{\"username\":\"" + Module.UserMcs.userId + "\",\"source\":\"client\",\"job_id\":\"" + job_id + "\"}";
            return req.Invoke("POST", url, body);
        }

        /// <summary>
        /// 提高渲染速度
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public string PostTaskUpSize(Hashtable ht)
        {
            // Same body shape as the pause call, posted to the speed-up endpoint.
            HttpRequest req = new HttpRequest();
            string url = constValue.DedLine + constValue.PostTaskUpSize;
            string job_id = Convert.ToString(ht["job_id"]);
            string body = "{\"username\":\"" + Module.UserMcs.userId + "\",\"source\":\"client\",\"job_id\":\"" + job_id + "\"}";
            return req.Invoke("POST", url, body);
        }

        /// <summary>
        /// 继续任务
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public string PostTaskContinue(Hashtable ht)
        {
            // Resuming a job is gated on balance like submission. Pause, speed-up, retry and
            // delete are not.
            if (!CheckUser())
            {
                return constValue.Pmanager.NoBalance;
            }

            HttpRequest req = new HttpRequest();
            string url = constValue.DedLine + constValue.PostTaskContinue;
            string job_id = Convert.ToString(ht["job_id"]);
            string body = "{\"username\":\"" + Module.UserMcs.userId + "\",\"source\":\"client\",\"job_id\":\"" + job_id + "\"}";
            return req.Invoke("POST", url, body);
        }

        public bool CheckUser()
        {
            // A null account, or a success flag other than "True", falls through to true, so an
            // unreachable server does not block callers.
            ByUserIdRM account = GetByUserId();
            if (account != null)
            {
                if (account.success.Equals("True"))
                {
                    bool hasCash = true;
                    bool hasVirtualMoney = true;
                    // Blocked only when both balances are zero or below. A balance of 0 cash and 5
                    // coins passes, and a non-numeric balance string throws.
                    if (Convert.ToDouble(account.data.balance) <= 0)
                    {
                        hasCash = false;
                    }
                    if (Convert.ToDouble(account.data.quantumcoinsBalance) <= 0)
                    {
                        hasVirtualMoney = false;
                    }
                    if(hasCash==false && hasVirtualMoney == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 重试任务
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public string PostTaskFailed(Hashtable ht)
        {
            // Retries a failed job by id with the same body shape as the pause call.
            HttpRequest req = new HttpRequest();
            string url = constValue.DedLine + constValue.PostTaskFailed;
            string job_id = Convert.ToString(ht["job_id"]);
            string body = "{\"username\":\"" + Module.UserMcs.userId + "\",\"source\":\"client\",\"job_id\":\"" + job_id + "\"}";
            return req.Invoke("POST", url, body);
        }

        /// <summary>
        /// 删除渲染任务
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public void PostDropRendJob(Hashtable ht)
        {
            // Sends a delete for the job and discards the reply, so callers get no success or
            // failure signal.
            HttpRequest req = new HttpRequest();
            string url = constValue.DedLine + "qtask/delete";
            string job_id = Convert.ToString(ht["job_id"]);
            string body = "{\"username\":\"" + Module.UserMcs.userId + "\",\"source\":\"client\",\"job_id\":\"" + job_id + "\"}";
            req.Invoke("POST", url, body);
        }


        private string cleanString(string newStr)
        {
            // Each carriage return and line feed is replaced with a NUL character, not removed, so
            // the string length is unchanged.
            return newStr.Replace('\r', '\0').Replace('\n', '\0');
        }

        /// <summary>
        /// 获取token
        /// </summary>
        /// <returns></returns>
        public void GetNewToken(string userName, string passWord)
        {
            try
            {
                //token的获取接口
                string userurl = constValue.DedLine + "/auth/getToken";
                // Credentials are concatenated into the JSON body unescaped, and the uclient value
                // names this client to the auth endpoint.
                string body = "{ \"username\":\"" + userName + "\",\"password\":\"" + passWord + "\",\"uclient\":\"qrclient\"}";
                string userData = string.Empty;
                HttpRequest req = new HttpRequest();
                string tokenJson = req.GetQueryList(userurl, Method.POST, body, string.Empty, string.Empty);
                // A reply is parsed for its "token" key. A null reply clears the stored token, and
                // any exception is only written to the console and leaves the previous token in
                // place.
                if (tokenJson != null)
                {
                    ComMethods cm = new ComMethods();
                    Module.UserMcs.token = Convert.ToString(cm.ScriptDeserialize<Hashtable>(tokenJson)["token"]);
                }
                else
                {
                    Module.UserMcs.token = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("获取token的时候发生异常: " + ex.Message);
            }

        }

        public string GetQueryTaskList(string username, string start, string count, string nodeTag)
        {
            string url = constValue.DedLine + "/qtask/list";
            // Filters are sent as path segments; username "u1" and node tag "n" give
            // "/username/u1/node_tag/n".
            string query = "/username/" + username + "/node_tag/" + nodeTag ?? "";
            // When both start and count are given, the query switches to offset and page-size
            // paging and no node tag is sent.
            if (!string.IsNullOrEmpty(start) && !string.IsNullOrEmpty(count))
            {
                query = "/username/" + username + "/offset/" + start + "/pagesize/" + count ?? "";
            }
            string token = Module.UserMcs.token;
            // Only a null token triggers a refresh through a new Billing. An empty token goes
            // through to the request unchanged.
            if (token == null)
            {
                Billing bill = new Billing();
                bill.CreateToken();
                token = Module.UserMcs.token;
            }
            // Still null after the refresh means the list cannot be fetched: it is logged and null
            // is returned.
            if (token == null)
            {
                LogHelper.WriteLockLog("尝试获取token为null,无法获取", true);
                return null;
            }
            HttpRequest req = new HttpRequest();
            return req.GetQueryList(url, Method.GET, query, token, username);
        }

        /// <summary>
        /// 用过fileid查询任务
        /// </summary>
        public string GetQueryTaskInfo(string fileId, string nodeTag)
        {
            string url = constValue.DedLine + "/qtask/list";
            // Looks a single job up by its file id and node tag, with the same
            // refresh-then-give-up token handling as the list query.
            string query = "/uid/" + fileId + "/node_tag/" + nodeTag ?? "";
            string token = Module.UserMcs.token;
            if (token == null)
            {
                Billing bill = new Billing();
                bill.CreateToken();
                token = Module.UserMcs.token;
            }
            if (token == null)
            {
                LogHelper.WriteLockLog("尝试获取token为null,无法获取", true);
                return null;
            }
            HttpRequest req = new HttpRequest();
            return req.GetQueryList(url, Method.GET, query, token, Module.UserMcs.userId);
        }
        /// <summary>
        /// 暂停任务方法
        /// </summary>
        public string SuspendTaskbyFileID(string fileid, string userID, string token)
        {
            // The pause, resume, stop, accelerate and delete calls by file id share one body shape
            // and use the token and user id the caller passes in, not the stored ones.
            string url = constValue.DedLine + "/qtask/suspend";
            string body = "{ \"id\":\"" + fileid + "\"}";
            string userData = string.Empty;
            string tkData = string.Empty;
            HttpRequest req = new HttpRequest();
            return req.GetQueryList(url, Method.POST, body, token, userID);
        }

        /// <summary>
        /// 重启任务方法
        /// </summary>
        public string ResumeTaskbyFileID(string fileid, string userID, string token)
        {
            string url = constValue.DedLine + "/qtask/resume";
            string body = "{ \"id\":\"" + fileid + "\"}";
            string userData = string.Empty;
            string tkData = string.Empty;
            HttpRequest req = new HttpRequest();
            return req.GetQueryList(url, Method.POST, body, token, userID);
        }

        /// <summary>
        /// 暂停渲染,需要重启才能渲染
        /// </summary>
        public string StopTaskbyFileID(string fileid, string userID, string token)
        {
            // Stopped jobs need a restart before they render again, unlike the suspend call above.
            string url = constValue.DedLine + "/qtask/stop";
            string body = "{ \"id\":\"" + fileid + "\"}";
            string userData = string.Empty;
            string tkData = string.Empty;
            HttpRequest req = new HttpRequest();
            return req.GetQueryList(url, Method.POST, body, token, userID);
        }

        /// <summary>
        /// 删除方法
        /// </summary>
        public string DeleteTaskbyFileID(string fileid, string userID, string token)
        {
            string url = constValue.DedLine + "/qtask/delete";
            string body = "{ \"id\":\"" + fileid + "\"}";
            string userData = string.Empty;
            string tkData = string.Empty;
            HttpRequest req = new HttpRequest();
            // Delete is the only call in this group sent as an HTTP DELETE.
            return req.GetQueryList(url, Method.DELETE, body, token, userID);
        }

        /// <summary>
        /// 加速方法
        /// </summary>
        public string AccelerateTaskbyFileID(string fileid, string userID, string token)
        {
            string url = constValue.DedLine + "/qtask/accelerate";
            string body = "{ \"id\":\"" + fileid + "\"}";
            string userData = string.Empty;
            string tkData = string.Empty;
            HttpRequest req = new HttpRequest();
            return req.GetQueryList(url, Method.POST, body, token, userID);
        }

        /// <summary>
        /// 下载方法
        /// </summary>
        public string GetResultFileURL(string username, string fileid, string token)
        {
            string userData = string.Empty;
            string tkData = string.Empty;
            string url = constValue.DedLine + "/qtask/download";
            string query = "/id/" + fileid ?? "";
            HttpRequest req = new HttpRequest();
            // Every backslash is stripped from the reply, turning JSON-escaped slashes like "a\/b"
            // into "a/b". A null reply throws here.
            return req.GetQueryList(url, Method.GET, query, token, username).Replace("\\", "");
        }



        /// <summary>
        /// 接收的Excel表格
        /// </summary>
        /// <param name="username"></param>
        /// <param name="token"></param>
        /// <param name="nodetag"></param>
        /// <returns></returns>
        public string GetDownLoadExcel(string username, string token, string nodetag)
        {
            // The node tag and username are put straight into the request path. The token argument
            // is not used; the headers take the stored token and user id.
            RestClient client = new RestClient(constValue.DedLine + "qtask/excellist/status/10/taskname/0/node_tag/" + nodetag + "/username/" + username);
            RestRequest request = new RestRequest(Method.GET);
            request.AddHeader("token", Module.UserMcs.token);
            request.AddHeader("userid", Module.UserMcs.userId);
            IRestResponse resp = client.Execute(request);
            // Only a 200 status with no transport error counts. The content then loses its
            // backslashes and surrounding quotes, and anything else yields "".
            if (resp.StatusCode == HttpStatusCode.OK && string.IsNullOrEmpty(resp.ErrorMessage))
            {
                return resp.Content.Replace("\\", "").Trim('"');
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// 获取服务器上的渲染节点数据
        /// </summary> 
        /// <param name="userName">用户名</param>
        /// <returns></returns>
        public string GetRenderNode(string userName)
        {
            try
            {
                // Fetches the render node list with the stored credentials and an empty query.
                // Failures are logged and rethrown, not hidden.
                string url = constValue.DedLine + "node/nodelist";
                HttpRequest req = new HttpRequest();
                string data = string.Empty;
                return req.GetQueryList(url, Method.GET, data, Module.UserMcs.token, Module.UserMcs.userId);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLockLog("获取渲染节点发生异常:" + ex.Message, true);
                throw;
            }
        }
        /// <summary>
        /// 获取当前渲染节点的占比
        /// </summary> 
        /// <returns></returns>
        public string GetRenderNodeUtilization(string renderName)
        {
            try
            {
                string url = constValue.DedLine + "node/getFarmNodeOccupancy";
                HttpRequest req = new HttpRequest();
                string data = string.Empty;
                // The farm name is sent as a "/farm_tag/<name>" path segment. As with the node
                // list, exceptions are logged and rethrown.
                data = "/farm_tag/" + renderName;
                return req.GetQueryList(url, Method.GET, data, Module.UserMcs.token, Module.UserMcs.userId);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLockLog("获取渲染节点使用率发生异常:" + ex.Message, true);
                throw;
            }
        }

    }
}
