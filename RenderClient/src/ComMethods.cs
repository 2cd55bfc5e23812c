/*
 * Shared helpers for the client: JSON conversion through three serializers, REST posts that carry
 * the token and userid headers from UserMcs, the start of a chunked upload, detection of installed
 * software from the registry, and parsing of the delimited task-list text and of the server's
 * plugin list. Several results go into static state on constValue (globalSetting.SoftwareSetting,
 * serverPlugins, pjm) rather than into return values. UpLoadFile takes the server address from
 * uploadFilePath and the file's details from its FileModel record, then hands an Ef description to
 * FileSplitUpload.
 */
using model;
using model.APi;
using Newtonsoft.Json;
using RenderClient.Module;
using RestSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.SharpZipLib.Zip;

namespace RenderClient
{
    public class ComMethods
    {
        public static bool fromisck { get; set; } = false;
        public delegate void RushGrid(string tag);
        public static List<RenderNodeModel> NodeTagList { get; set; }
        public static string NodeTagState { get; set; }
        public static string ZoneTagState { get; set; }

        public static bool ExistAnalysis { get; set; }
        public static string FileType { get; set; } = "0";
        public static string keyframearr { get; set; } = string.Empty;
        /// <summary>
        /// 返回当前进程开启的数量
        /// </summary>
        /// <param name="processName"></param>
        /// <returns></returns>
        public int GetProcesses(string processName)
        {
            // Returns the number of running processes with that name. The loop only counts curPro,
            // so the result equals curPro.Length, and it is 0 when none run.
            Process[] curPro = Process.GetProcessesByName(processName);
            int count = 0;
            if (curPro.Length > 0)
                foreach (Process p in curPro)
                {
                    count++;
                }
            return count;
        }
        /// <summary>
        /// 获得上传文件的路径  zone_tag  node_tag   正式登陆的时候获得
        /// </summary>
        public Hashtable uploadFilePath(UploadM wm)
        {
            // Asks the server where one file should go, keyed by zone_tag, node_tag and file name.
            // The caller reads url and projectid from the reply, and a reply that is not JSON
            // gives null.
            ComMethods cm = new ComMethods();
            //1获得上传文件的路径 连接云路径返回json 转换一下
            var client = new RestSharp.RestClient(constValue.DedLine + constValue.uploadFile);
            var request = new RestSharp.RestRequest(RestSharp.Method.POST);
            Hashtable ht = new Hashtable();
            ht.Add("zone_tag", wm.zonetag);
            ht.Add("node_tag", wm.nodetag);
            ht.Add("filename", wm.name);
            ht.Add("pipeline", "draderia");
            request.AddParameter("sss", cm.ScriptSerialize(ht), RestSharp.ParameterType.RequestBody);
            request.AddHeader("token", UserMcs.token);
            request.AddHeader("userid", UserMcs.userId);
            RestSharp.IRestResponse response = client.Execute(request);
            return cm.ScriptDeserialize<Hashtable>(response.Content);
        }
        /// <summary>
        /// 底线入口文件上传
        /// 1是渲染本地上传  0是任务接受后上传 
        /// </summary>
        /// <param name="wm"></param>
        /// <param name="typeF"></param>
        public void UpLoadFile(UploadM wm, int typeF)
        {
            // Marks the file as uploading ("1") before asking for a target. If the server gives no
            // url, the mark is set back to "0" and the call throws, so the record is not left in
            // the uploading state.
            FileUploadBu fub = new FileUploadBu();
            Ef ef = new Ef();
            FileModel fm = new FileModel();
            fm.UpdateStart(wm.name, "1",wm.fxbegin);
            fm.Filename = wm.name;
            fm.fxbegin = wm.fxbegin;
            DataTable dt = fm.SelectAllCol();
            Hashtable path = uploadFilePath(wm);
            if (path == null || path["url"] == null)
            {
                //未取得上传路径，不再标记为上传中
                fm.UpdateStart(wm.name, "0", wm.fxbegin);
                throw new Exception("服务器连接失败");
            }
            // When the record has no row, uploadfilename stays unset, and serverSavePath and
            // fromdir are copied from it as is.
            if (dt.Rows.Count > 0)
            {
                // A name saved by an earlier attempt is reused; only the first attempt stores the
                // server's projectid as the name. This keeps serverSavePath the same across
                // resumed uploads.
                if (!string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["uploadfilename"])))
                {
                    ef.uploadfilename = Convert.ToString(dt.Rows[0]["uploadfilename"]);
                }
                else
                {

                    string name = Convert.ToString(path["projectid"]);
                    fm.UpdateUploadFileName(name, wm);
                    ef.uploadfilename = name;
                }
                string dType = Convert.ToString(dt.Rows[0]["type"]);
            }
            string address = path["url"].ToString();
            ef.Log = AppDomain.CurrentDomain.BaseDirectory + constValue.pypath + "log\\" + wm.name;
            // Chunks go to url + "/file", while PostMessage keeps the bare url for the completion
            // post after the last chunk.
            ef.address = address + "/file";
            ef.fileNamePath = wm.path;
            ef.saveName = wm.name;
            // Convert.ToDateTime throws FormatException here if fxbegin is not a date, before
            // anything is split or sent.
            DateTime fxbegin = Convert.ToDateTime(wm.fxbegin);
            // Builds the chunk folder "o" beside the source file. For path D:\scenes\a.mb with
            // name a.mb, the length is 14 − 4 − 1 = 9, which gives D:\scenes plus \o. The path
            // must end with \ followed by the name.
            ef.splitSavePath = wm.path.Substring(0, wm.path.Length - wm.name.Length - 1) + "\\" + "o";
            ef.serverSavePath = ef.uploadfilename;
            ef.serverType = "2";
            ef.fromdir = ef.serverSavePath;
            ef.PostMessage = address;
            ef.fxbegin = wm.fxbegin;

            fub.FileSplitUpload(ef);
        }

        /// <summary>
        ///  读取注册表中的软件安装路径
        /// </summary>
        /// <returns></returns>
        public static PluginsM RegistryKeyReadMaya()
        {
            // Rebuilds the detected software list. The setting list is cleared first, then each
            // key path from SoftPaths and SoftMaxPaths that exists under HKLM adds at most one
            // SoftwareSetting. The returned PluginsM is a new empty object, so callers read
            // constValue.globalSetting.SoftwareSetting instead.
            constValue.globalSetting.SoftwareSetting.Clear();

            string installDir;
            PluginsM plm = new PluginsM();
            //关键位置
            Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;
            // SoftPaths and SoftNames are paired by index, so SoftNames needs at least as many
            // entries as SoftPaths.
            for (int i = 0; i < constValue.SoftPaths.Length; i++)
            {
                SoftWareDetail swdMa = new SoftWareDetail();
                swdMa.ischeck = false;
                swdMa.name = constValue.SoftNames[i];
                swdMa.path = constValue.SoftPaths[i];
                constValue.RegistryKeyPaths.SoftWares.Add(swdMa);
            }
            foreach (SoftWareDetail swd in constValue.RegistryKeyPaths.SoftWares)
            {
                Microsoft.Win32.RegistryKey mayaKey = hklm.OpenSubKey(swd.path);
                if(mayaKey != null)
                {
                    installDir = Convert.ToString(mayaKey.GetValue("MAYA_INSTALL_LOCATION"));
                    if (constValue.globalSetting.SoftwareSetting.Where(s => s.name == swd.name && s.path == installDir + constValue.SoftWare).ToList().Count == 0)
                    {
                        SoftwareSetting ss = new SoftwareSetting();
                        ss.auto = swd.ischeck;
                        ss.appType = 0;
                        ss.name = swd.name;
                        // app is the fourth segment only when the path has exactly six segments.
                        // For example, A\B\C\2018\D\E gives 2018; any other depth gives an empty
                        // string.
                        ss.app = swd.path.Split('\\').Length == 6 ? swd.path.Split('\\')[3] : "";
                        ss.path = installDir + "bin\\" + constValue.SoftWare;
                        // This check on name and the full bin path keeps duplicates out, so two
                        // key paths with the same name and install folder yield one setting.
                        if (constValue.globalSetting.SoftwareSetting.Where(p => p.name == ss.name && p.path == ss.path).ToList().Count == 0)
                        {
                            constValue.globalSetting.SoftwareSetting.Add(ss);
                        }
                    }
                }
            }
            for (int i = 0; i < constValue.SoftMaxPaths.Length; i++)
            {
                SoftWareDetail swdMax = new SoftWareDetail();
                swdMax.ischeck = false;
                swdMax.name = constValue.SoftMaxNames[i];
                swdMax.path = constValue.SoftMaxPaths[i];
                constValue.RegistryKeyPaths.SoftMaxWares.Add(swdMax);
            }

            foreach (SoftWareDetail swd in constValue.RegistryKeyPaths.SoftMaxWares)
            {
                Microsoft.Win32.RegistryKey maxKey = hklm.OpenSubKey(swd.path);
                if (maxKey != null)
                    foreach (string subKeyName in maxKey.GetSubKeyNames())
                    {
                        // Each subkey whose name contains MAX is appended to swd.path, which
                        // changes the stored detail. The extended path is opened next to read
                        // Installdir.
                        if (subKeyName.Contains("MAX"))
                        {
                            swd.path = swd.path + "\\" + subKeyName;
                        }
                    }
                Microsoft.Win32.RegistryKey maxInstallKey = hklm.OpenSubKey(swd.path);
                if (maxInstallKey != null)
                {
                    installDir = Convert.ToString(maxInstallKey.GetValue("Installdir"));
                    if (constValue.globalSetting.SoftwareSetting.Where(s => s.name == swd.name && s.path == installDir + constValue.SoftWare).ToList().Count == 0)
                    {
                        SoftwareSetting ss = new SoftwareSetting();
                        ss.auto = swd.ischeck;
                        ss.appType = 1;
                        ss.name = swd.name;
                        string year = "";
                        string century = "20";
                        // The year is the first two characters of the fourth path segment, minus
                        // 2, after "20". A segment starting with 18 gives 16, so app is 2016. A
                        // non-numeric start throws FormatException, which is not caught here.
                        int shortYear = Convert.ToInt32(swd.path.Split('\\')[3].Substring(0, 2)) - 2;
                        year = century + shortYear;
                        ss.app = year;
                        ss.path = installDir + constValue.SoftMaxWare;
                        if (constValue.globalSetting.SoftwareSetting.Where(p => p.name == ss.name && p.path == ss.path).ToList().Count == 0)
                        {
                            constValue.globalSetting.SoftwareSetting.Add(ss);
                        }
                    }
                }
            }
            return plm;
        }
        /// <summary>
        /// 解析任务列表字符串
        /// </summary>
        /// <param name="str"></param>
        /// <param name="rqtype"></param>
        /// <returns></returns>
        public static PagingGdM DedlineTaskConvert(string str, int rqtype)
        {
            // Turns the server's delimited task text into a page. Empty input gives an empty page,
            // and the text timeOut gives null. After dedlineSplit is replaced, the text is split
            // into &-separated sections: section 3 is the total and section 0 holds the jobs. Any
            // & already in the data also starts a new section.
            PagingGdM pm = new PagingGdM();
            List<DedLineRM> jobs = new List<DedLineRM>();
            if (!string.IsNullOrEmpty(str))
            {
                if (str != "timeOut")
                {
                    str = str.Replace(constValue.dedlineSplit, "&");
                    var strs = System.Text.RegularExpressions.Regex.Split(str, "&", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    // Fewer than four sections leave Total at 0 with an empty job collection. An
                    // empty job section discards the total and returns a page whose collection is
                    // not set.
                    if (strs.Length > 3)
                    {
                        string total = strs[3];
                        pm.Total = string.IsNullOrEmpty(total) ? 0 : Convert.ToInt32(total);
                        if (!string.IsNullOrEmpty(strs[0]))
                        {
                            string[] jobTexts = strs[0].Split(constValue.jobSplit, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var jobText in jobTexts)
                            {
                                // Each job is split into fields by jobSplitTwo, and each field
                                // into key and value by jobSplitThree. The key is matched against
                                // DedLineRM property names by reflection, so unknown keys are
                                // dropped and a key with no value leaves the property unset.
                                // SetValue receives a string, so matched properties must be
                                // string-typed.
                                var fields = jobText.Split(constValue.jobSplitTwo, StringSplitOptions.RemoveEmptyEntries);
                                DedLineRM dlr = new DedLineRM();
                                foreach (var field in fields)
                                {
                                    var keyValue = field.Split(constValue.jobSplitThree, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (PropertyInfo prop in dlr.GetType().GetProperties())
                                    {
                                        if (keyValue[0].Equals(prop.Name))
                                        {
                                            if (keyValue.Length <= 1)
                                            {
                                                break;
                                            }
                                            if (prop.Name.Equals("loadUrl"))
                                            {
                                                // These two values arrive in three parts, which are
                                                // joined again: with : and = for loadUrl, and with :
                                                // and : for start_time.
                                                prop.SetValue(dlr, keyValue[1] + ":" + keyValue[2] + "=" + keyValue[3]);
                                                break;
                                            }else if (prop.Name.Equals("start_time"))
                                            {
                                                prop.SetValue(dlr, keyValue[1] + ":" + keyValue[2] + ":" + keyValue[3]);
                                                break;
                                            }
                                            else
                                            {
                                                prop.SetValue(dlr, keyValue[1]);
                                                break;
                                            }

                                        }

                                    }
                                }
                                jobs.Add(dlr);
                            }
                        }
                        else
                        {
                            return new PagingGdM();
                        }
                    }
                    pm.DedLineRM = new ObservableCollection<DedLineRM>(jobs);
                }
                else
                {
                    return null;
                }
            }
            return pm;
        }



        /// <summary>
        /// True when current equals one of tmp's entries by ordinal string comparison; a null tmp
        /// throws.
        /// </summary>
        private static bool isDownVerify(string current, string[] tmp)
        {
            if (tmp.Contains(current))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same test as isDownVerify.
        /// </summary>
        private static bool isTaskVerify(string current, string[] tmp)
        {
            if (tmp.Contains(current))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 查询时间
        /// </summary>
        /// <returns></returns>
        public static int Time()
        {
            // Seconds since the Unix epoch. The epoch value is converted to local time, so
            // subtracting it from the local DateTime.Now gives the Unix timestamp.
            DateTime timeStampDate = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            return (int)(DateTime.Now - timeStampDate).TotalSeconds;
        }

        public string JsonSerialize(object o)
        {
            // Serializes the runtime type with DataContractJsonSerializer and decodes the bytes as
            // UTF-8. o must not be null, and its type must be serializable by that serializer.
            using (MemoryStream ms = new MemoryStream())
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(o.GetType());
                serializer.WriteObject(ms, o);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
        /// <summary>
        /// Any parse failure is written to the console and gives default(T), which is null for a
        /// Hashtable. Callers such as CreateToken and uploadFilePath therefore get null instead of
        /// an exception.
        /// </summary>
        public T ScriptDeserialize<T>(string strJson)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer(); //实例化序列化对象
            try
            {
                return serializer.Deserialize<T>(strJson);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return default(T);
            }
        }

        public string ScriptSerialize<T>(T t)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer(); //实例化序列化对象
            return serializer.Serialize(t);
        }
        /// <summary>
        /// JsonConvert.DeserializeObject<List<把数组里面的子类完全展开>>(jsonstr);
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonstr"></param>
        /// <returns></returns>
        public static List<T> JsonDeserializeMethod<T>(string jsonstr)
        {
            // Parses a JSON array into List<T> with Newtonsoft.Json. Unlike the
            // JavaScriptSerializer helpers, errors here are not caught.
            return JsonConvert.DeserializeObject<List<T>>(jsonstr);
        }
        public T Deserialize<T>(string json)
        {
            // Same parse as ScriptDeserialize, except that a parse failure throws instead of
            // returning default.
            JavaScriptSerializer serializer = new JavaScriptSerializer(); //实例化序列化对象
            return serializer.Deserialize<T>(json);
        }

        /// <summary>  
        /// 合并文件  
        /// </summary>  
        /// <param name="infileName">存放分块文件的名称的文件数组</param>  
        /// <param name="outfileName">输出文件的名称</param>  

        public void CombineFile(string[] infileName, string outfileName)


        {
            // Appends the chunk files to outfileName in array order, one byte at a time, after
            // creating or truncating the output. A chunk that cannot be opened or read is reported
            // in a message box and skipped, so the output lacks its bytes. The finally closes each
            // chunk that was opened.
            try
            {
                int len = infileName.Length;    //文件片数  
                FileStream[] infileStream = new FileStream[len];//以打开  
                using (FileStream outfileStream = new FileStream(outfileName, FileMode.Create))//打开outfileName文件  
                {
                    for (int i = 0; i < len; i++)
                    {
                        try
                        {

                            infileStream[i] = new FileStream(infileName[i], FileMode.Open);//依次打开存放分块文件名称的文件数组的文件  
                            int fbyte = 0;


                            while ((fbyte = infileStream[i].ReadByte()) != -1)
                            {
                                outfileStream.WriteByte((byte)fbyte);

                            }

                        }
                        catch (Exception e)
                        {

                            MessageBox.Show(infileName[i] + e.Message);
                            continue;
                        }
                        finally
                        {
                            infileStream[i]?.Close();
                        }
                    }

                    outfileStream.Close();
                    outfileStream.Dispose();
                }
            }
            catch (Exception e)
            {
                // Reached when outfileName cannot be created; nothing is written then.
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Fills constValue.serverPlugins and constValue.pjm from the server's plugin list (the
        /// reply of DedLine + jsonFile), e.g.
        /// {"maya":{"vrayformaya":[{"version":"3.10.01","appVersion":"2016 x64"}]},"3dsMax":{...}}.
        /// Each version becomes a PluginsNr whose appVersion reads "maya 2016" or "3dsMax 2014",
        /// the text the task settings dialog lists; keys other than maya and 3dsMax are not listed.
        /// Nothing changes when the reply is not a JSON object. DeserializeObject gives the nested
        /// objects as Dictionary&lt;string, object&gt; and the arrays as object[], the shapes
        /// WCkjg.InitialCombox reads.
        /// </summary>
        public static void LoadServerPlugins(string json)
        {
            IDictionary reply = null;
            try
            {
                reply = new JavaScriptSerializer().DeserializeObject(json) as IDictionary;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            if (reply == null)
            {
                return;
            }
            // The copy keeps the raw parsed entries and is stored as serverPlugins once the loop
            // finishes.
            Hashtable plugins = new Hashtable(reply);
            PluginsJsonM pjm = new PluginsJsonM();
            foreach (DictionaryEntry item in plugins)
            {
                ObservableCollection<PluginsNr> list;
                string appName;
                if (item.Key.Equals("maya"))
                {
                    list = pjm.maya;
                    appName = constValue.maya;
                }
                else if (item.Key.Equals("3dsMax"))
                {
                    list = pjm.dsMax;
                    appName = constValue.dmax;
                }
                else
                {
                    continue;
                }
                // A value of another shape, not an object of arrays of objects, throws
                // InvalidCastException here. It is not caught, so neither serverPlugins nor pjm
                // changes.
                foreach (KeyValuePair<string, object> plugin in (IDictionary<string, object>)item.Value)
                {
                    foreach (IDictionary<string, object> versiondict in (IEnumerable)plugin.Value)
                    {
                        PluginsNr plsi = new PluginsNr();
                        plsi.name = plugin.Key;
                        foreach (var itemv in versiondict)
                        {
                            if (itemv.Key.Equals("version"))
                                plsi.version = Convert.ToString(itemv.Value);
                            else if (itemv.Key.Equals("appVersion"))
                                plsi.appVersion = Convert.ToString(itemv.Value).Replace("x64", "").Trim();
                        }
                        // "2016 x64" has already become "2016" above. Without an appVersion key
                        // the value is null and only appName remains.
                        plsi.appVersion = appName + plsi.appVersion;
                        list.Add(plsi);
                    }
                }
            }
            constValue.serverPlugins = plugins;
            constValue.pjm = pjm;
        }
    }
}
