/*
 * Runs the analysis of Maya (.ma/.mb) and 3ds Max (.max/.3dx) scene files and maps the stored
 * results onto the ScenariosAnalysisM display model. LogSetting resets a per-file log folder,
 * packs the arguments into a Hashtable and starts Threadrun on a background thread. Threadrun
 * picks MayaAnalysis or DmaxAnalysis from the extension. Each of these launches external helper
 * processes, waits for them to exit, then reads the JSON and text files they wrote into the output
 * folder and stores them through model classes. SelectDbLog and DmaxSelectDbLog later read those
 * rows back for display, and LogSettingUpdate and LogDmaxSettingUpdate save the options the user
 * picked. The static values ComMethods.ZoneTagState and ComMethods.ExistAnalysis, plus the
 * constValue settings, are shared with the rest of the program.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using RenderClient.Module;
using System.Diagnostics;
using System.Windows;
using System.Collections;
using Newtonsoft.Json;
using RenderClient.com;
using System.Linq;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using RenderClient.Utils;

namespace RenderClient
{
    /// <summary>
    /// Has no fields of its own; every method builds fresh model objects and shares state only
    /// through the static members of ComMethods and constValue, so a new instance can be created
    /// wherever one is needed.
    /// </summary>
    public class ScenariosAnalysisBu
    {
        /// <summary>
        /// Looks up the stored row for this file name and begin value and deserializes the
        /// "setting" column of the first row into a SettingM. If several rows match, the rest are
        /// ignored.
        /// </summary>
        public SettingM DbReadSettings(string fileName, string begin)
        {
            // The lookup is keyed on both Filename and fxbegin, so the same file analysed at
            // different begin values gives separate rows.
            FileModel fm = new FileModel() { Filename = fileName, fxbegin = begin };
            DataTable m_DataTable = fm.SelectAllCol();
            string setting = "";
            if (m_DataTable.Rows.Count > 0)
            {
                setting = Convert.ToString(m_DataTable.Rows[0]["setting"]);
            }
            // When no row matches, setting stays empty and that empty text is what Deserialize
            // receives.
            return new ComMethods().Deserialize<SettingM>(setting);
        }

        /// <summary>
        /// 添加第一、三帧
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        public string[] FrameRange(string range)
        {
            // Expects "begin*end*step". With a span of 0 only begin is returned ("10*10*1" gives
            // {"10"}), and with a span of 1 both ends are returned ("10*11*1" gives {"10","11"}).
            // Otherwise the split array itself is reused as the result, so the input needs a third
            // part to supply its last slot.
            string[] frames = range.Split('*');
            string end = frames[1];
            string begin = frames[0];
            // A reversed range still produces three frames: in "20*10*1" the span is -10 and -10/2
            // is -5, so the result is 20, 15, 10.
            int span = Convert.ToInt32(end) - Convert.ToInt32(begin);
            if (span.Equals(0))
            {
                return new string[] { frames[0] };
            }
            if (span.Equals(1))
            {
                return new string[] { frames[0], end };
            }
            frames[0] = begin;
            // span/2 is integer division. The middle entry is half the span after begin:
            // "10*20*1" gives 10, 15, 20.
            frames[1] = (Convert.ToInt32(begin) + span / 2).ToString();
            frames[2] = end;
            return frames;
        }

        /// <summary>
        /// 返回文件类型
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public int FileExtension(string filePath)
        {
            // Maps the extension to the code that Threadrun compares against: 0 for Maya, 1 for
            // 3ds Max, -1 for anything else. ToLower makes ".MB" and ".mb" match the same case.
            switch (Path.GetExtension(filePath).ToLower())
            {
                case ".ma":
                case ".mb":
                    return 0;
                case ".max":
                case ".3dx":
                    return 1;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// 解析json中的path
        /// </summary>
        /// <param name="_analysis">json字符串</param>
        /// <returns>path</returns>
        private List<string> GetFilePathByJson(string _analysis)
        {
            // Reads the analysis JSON as an object whose keys, other than "global", each hold an
            // object with a "files" array, and returns the full path of every entry marked
            // "found". For
            // {"tex":{"files":[{"path":"D:\\p","filename":"a.png","checkResult":"found"}]}} the
            // result is {"D:\\p\\a.png"}.
            List<string> li = new List<string>();
            try
            {
                Hashtable ht = JsonConvert.DeserializeObject<Hashtable>(_analysis);

                foreach (string item in ht.Keys)
                {
                    if (item.Equals("global")) continue;

                    // Each section value comes back as a Json.NET token, so it is turned back into
                    // text with ToString and parsed twice more: first to reach "files", then to
                    // get that value as a JArray.
                    var pathArray = JsonConvert.DeserializeObject<JArray>(JsonConvert.DeserializeObject<Hashtable>(ht[item].ToString())["files"].ToString());
                    for (int i = 0; i < pathArray.Count(); i++)
                    {
                        // Every file entry must carry checkResult, because a missing one makes
                        // ToString throw and sends control to the catch block. Entries with any
                        // other result, such as a missing file, are left out.
                        if (pathArray[i]["checkResult"].ToString().Equals("found"))
                        {
                            li.Add(Path.Combine(pathArray[i]["path"]?.ToString(), pathArray[i]["filename"]?.ToString()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // After showing the message the exception is thrown again, so the caller gets it
                // too. SearchObjectFile then shows a second message box of its own before
                // rethrowing.
                MessageBox.Show("解析analysis中的path失败：" + ex.Message);
                throw ex;
            }
            return li;
        }
         /// <summary>
        /// 搜寻引用到的文件
        /// </summary>
        /// <param name="fm"></param>
        public void SearchObjectFile(FileM fm)
        {
            try
            {
                string fileName = fm.filename;
                string outfile = fm.suopath;
                //判断缩略包中是否存在analysis的记录,有则进行搜索
                if (fm.analysis.Length > 0)
                {
                    // Copies each referenced file that still exists on disk into the suopath
                    // folder, keeping only its file name. Two references with the same name in
                    // different folders land on the same target, and because overwrite is on, the
                    // one copied later wins.
                    var list = GetFilePathByJson(fm.analysis);
                    // Passed as the overwrite argument of File.Copy. With false, a file already in
                    // the target folder would make the copy throw.
                    bool isrewrite = true; // true=覆盖已存在的同名文件,false则反之
                    foreach (var item in list)
                    {
                        if (File.Exists(item))
                        {
                            File.Copy(item, Path.Combine(outfile, Path.GetFileName(item)), isrewrite);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("抓取文件失败：" + ex.Message);
                throw ex;
            }
        }

        public ObservableCollection<FileM> ReLoadFileStart()
        {
            // When no zone has been chosen yet, a default tag is written into the shared static.
            // Later analyses read that same static in Threadrun, so the default stays in effect
            // for them too.
            if (string.IsNullOrEmpty(ComMethods.ZoneTagState))
            {
                ComMethods.ZoneTagState = "STORAGE_WUXI"; 
            }
            ScenariosAnalysisFileM analysisFiles = new ScenariosAnalysisFileM();
            // Wraps the rows in an ObservableCollection so the UI is notified when items are added
            // or removed.
            return new ObservableCollection<FileM>(analysisFiles.Select(ComMethods.ZoneTagState));
        }

        /// <summary>
        /// Hands the file straight to AnalysisM; no checks are made here.
        /// </summary>
        public void SubmitTask(FileM fm)
        {
            new AnalysisM().SubmitTask(fm);
        }

        /// <summary>
        /// Hands the file straight to AnalysisM for deletion.
        /// </summary>
        public void DeleteFile(FileM fm)
        {
            new AnalysisM().DeleteFile(fm);
        }

        //启动线程执行保存事件
        public void Threadrun(object message)
        {
            // Entry point of the thread started by LogSetting, so message must be the Hashtable
            // built there. Convert.ToString turns a missing key into an empty string instead of
            // throwing.
            Hashtable analysisArgs = (Hashtable)message;
            string begin= Convert.ToString(analysisArgs["begin"]);
            string filepath = Convert.ToString(analysisArgs["filepath"]);
            string filespath = Convert.ToString(analysisArgs["filespath"]);
            string appDir = Convert.ToString(analysisArgs["str"]);
            string fileName = Convert.ToString(analysisArgs["fileName"]);
            string zippath = Convert.ToString(analysisArgs["zippath"]);
            // For 3ds Max (type "1") the results go to zippath. For Maya (type "0") they go to the
            // "outfile" entry, which only the Maya branch of LogSetting adds.
            string outfile = zippath;
            if (Convert.ToString(analysisArgs["type"]).Equals("0"))
            {
                outfile = Convert.ToString(analysisArgs["outfile"]);
            }
            var filetype = FileExtension(filepath);
            ComMethods.ExistAnalysis = true;//判断是否存在分析工具启动
            // With an unrecognized extension (-1) neither analysis runs, but the flag is still set
            // and cleared.
            if (filetype == 0)
            {
                  begin = MayaAnalysis(analysisArgs,begin,filepath,appDir,fileName,outfile,ComMethods.ZoneTagState);
            }
            else if (filetype == 1)
            {
                begin = DmaxAnalysis(analysisArgs, begin, filepath, appDir, fileName, outfile,ComMethods.ZoneTagState);
            }
            ComMethods.ExistAnalysis =false;//判断分析工具关闭;
        }

        /// <summary>
        /// Runs after the analize helper in DmaxAnalysis has written the settings file into
        /// zippath. Reads that file as gb2312 text and takes appVersion and realAppVersion from it.
        /// It then looks for a 3ds Max install among the configured software settings and runs
        /// dmaxfx with it. Returns 1 when a matching install was run. Returns 0 after recording a
        /// failure and telling the user, and DmaxAnalysis then stops. appversion is handed back
        /// through ref so that ReadDmaxLog can choose the text encoding.
        /// </summary>
        private int DmaxScript(string filepath, string appDir, string zippath, Hashtable ht,string begin,string fileName,ref string appversion)
        {
            ApplicationM appm = new ApplicationM();
            using (FileStream settingUs = System.IO.File.Open(zippath + Path.DirectorySeparatorChar + constValue.settings, FileMode.Open))
            {
                BinaryReader settingUsr = new BinaryReader(settingUs, Encoding.GetEncoding("gb2312"));
                // The buffer is sized to the whole file, so the file is read in one piece before
                // it is decoded.
                byte[] data = new byte[settingUs.Length];
                settingUsr.Read(data, 0, Convert.ToInt32(settingUs.Length));
                string settingsJson = Encoding.GetEncoding("gb2312").GetString(data);

                ComMethods comMethods = new ComMethods();
                SettingsDMaxM m_SettingM = comMethods.Deserialize<SettingsDMaxM>(settingsJson);
                appm.appVersion = m_SettingM.appVersion;
                appm.realAppVersion = m_SettingM.realAppVersion;
                appversion = appm.appVersion;
                settingUsr.Close();
                settingUs.Dispose();
            }

            // Matches only settings of appType 1 whose app equals the first four characters of
            // realAppVersion; a realAppVersion of "2018" finds the entry whose app is "2018". A
            // version shorter than four characters matches only an entry whose app is empty.
            SoftwareSetting mysetting = constValue.globalSetting.SoftwareSetting.Where(a => a.appType == 1).FirstOrDefault(c => c.app == (appm.realAppVersion.Length >= 4 ? appm.realAppVersion.Substring(0, 4) : ""));
            if (mysetting != null && !string.IsNullOrEmpty(mysetting.path))
            {
                dmaxfx(filepath, zippath, mysetting);
            }
            else
            {
                // This is the fallback when the real version has no usable install: the same
                // lookup is made with the first four characters of appVersion.
                mysetting = constValue.globalSetting.SoftwareSetting.Where(a => a.appType == 1).FirstOrDefault(item => item.app == (appm.appVersion.Length >= 4 ? appm.appVersion.Substring(0, 4) : "") && item.appType == 1);
                if (mysetting != null && !string.IsNullOrEmpty(mysetting.path))
                {
                    dmaxfx(filepath, zippath, mysetting);
                }
                else
                {

                    // Stores "-1" as the status for this run. Every failure path in this class
                    // passes the same value.
                    new ApplicationM().UpdateStart(ht, "-1", begin);
                    string appversionx = "3Dmax";
                    // Versions 2010 and newer get a hint to install that release and set the
                    // 3dsmax.exe path. Older ones are reported as not supported.
                    if (Convert.ToInt16(appm.realAppVersion) >= 2010)
                    {
                        MessageBox.Show("分析" + fileName + "出错。请安装" + appversionx + appm.realAppVersion + "。并在设置画面选择3dsmax.exe路径(在3dsmax安装路径下)。");
                    }
                    else
                    {
                        MessageBox.Show("分析" + fileName + "出错。不支持" + appversionx + appm.realAppVersion + "版本的文件。");
                    }
                    return 0;
                }
            }
            return 1;
        }

        private static void dmaxfx(string filepath, string zippath, SoftwareSetting ss)
        {
            // Launches the helper under the base directory's pypath folder. It passes the quoted
            // 3ds Max executable path, the scene path, the script path and the output folder, each
            // quoted so that paths with spaces stay single arguments.
            string runPath = AppDomain.CurrentDomain.BaseDirectory;
            runPath = runPath + constValue.pypath + constValue.maxmsexe;
            runPath = "\"" + runPath + "\"";
            using (Process proc = new Process())
            {
                string maxexe = ss.path;
                maxexe = "\"" + maxexe + "\"";
                string sceneArg = "\"" + filepath + "\"";
                string scriptfilepath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "py", "dist", "analize.ms");
                // The analysis script is kept encrypted at constValue._Max_filePath. It is
                // decrypted to py\dist\analize.ms just before the run, and the plain copy is
                // deleted after the helper exits.
                AesEncryptHelper.DecryptFile(constValue._Max_filePath, scriptfilepath, "SCRIPT_KEY_PLACEHOLDER");
                string scriptArg = "\"" + scriptfilepath + "\"";
                string outDirArg = "\"" + zippath + "\"";
                ProcessStartInfo startInfo = new ProcessStartInfo(runPath, maxexe + " " + sceneArg + " " + scriptArg + " " + outDirArg);
                proc.StartInfo = startInfo;
                proc.Start();
                // Waiting here makes sure the output files are complete before DmaxScript returns
                // and they are read.
                proc.WaitForExit();
                if (File.Exists(scriptfilepath))
                {
                    File.Delete(scriptfilepath);
                }
            }
        }

        /// <summary>
        /// Records the start with type "1"; LoadStart can change begin through ref. It then runs
        /// the analize helper, DmaxScript and ReadDmaxLog in that order, each reading files the
        /// step before it wrote into zippath. Returns the possibly updated begin. Returns an empty
        /// string when no 3ds Max install was found. Any exception records "-1" for this run and
        /// shows a failure message.
        /// </summary>
        private string DmaxAnalysis(Hashtable ht,string begin, string filepath, string appDir, string fileName, string zippath, string zonetag)
        {
            try
            {
                ApplicationM appM = new ApplicationM();
                ht["type"] = "1";
                appM.LoadStart(ht, ref begin, zonetag);

                Process proc = new Process();
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardOutput = true;
                // Standard error is not redirected: nothing reads it, and a full pipe would
                // block the child.
                proc.StartInfo.RedirectStandardError = false;
                proc.StartInfo.CreateNoWindow = true;

                new PluginsM().SelectIsCheck();

                //检查文件调用脚本
                string runPath = AppDomain.CurrentDomain.BaseDirectory;
                // The arguments are the scene path, the literal 1 and the output folder, in that
                // order.
                runPath += constValue.pypath + constValue.analizeexe;
                proc.StartInfo.FileName = runPath;
                proc.StartInfo.Arguments = "\"" + filepath + "\" 1 \"" + zippath + "\"";
                proc.Start();
                // All of standard output is read before waiting. Waiting first could hang if the
                // child fills the pipe and blocks.
                string output = proc.StandardOutput.ReadToEnd();
                proc.WaitForExit();
     
                string appversion = "";
                if (DmaxScript(filepath, appDir, zippath, ht, begin,fileName, ref appversion) == 0)
                {
                    return "";
                }
                // Opens the scene for read while letting others read and write it, then closes it
                // again at once. If the file cannot be opened at this point, the exception goes to
                // the catch block and the run is marked failed.
                using (FileStream file = new System.IO.FileStream(filepath, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    file.Dispose();
                }

                // logpath must end with a separator because the log file names are appended to it
                // directly. A false result is turned into an exception so that the shared catch
                // records the failure.
                if (!ReadDmaxLog(zippath + Path.DirectorySeparatorChar, fileName, ref begin, ht, appversion))
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                new ApplicationM().UpdateStart(ht, "-1", begin);
                MessageBox.Show("分析失败。");
            }
            return begin;
        }
        /// <summary>
        /// Reads the settings and analysis files that the 3ds Max run wrote. Builds a list of the
        /// referenced files from the analysis text and stores everything in one
        /// SettingsDMaxM.Insert call. Returns false if any step throws, including a non-numeric
        /// appversion.
        /// </summary>
        public bool ReadDmaxLog(string logpath, string fileName, ref string begin, Hashtable hs, string appversion)
        {
            try
            {
                string filepath = Convert.ToString(hs["filepath"]);
                string settingslog = logpath + constValue.settings;

                string setting = "";
                using (FileStream settingUs = new FileStream(settingslog, FileMode.Open))
                {
                    // Picks the encoding from the major version: "2012" or lower is read as
                    // gb2312, while "2014" and newer are read as UTF-8.
                    if (Convert.ToInt32(appversion) <= 2012)
                    {
                        BinaryReader settingUsr = new BinaryReader(settingUs, Encoding.GetEncoding("gb2312"));
                        byte[] data = new byte[settingUs.Length];
                        settingUsr.Read(data, 0, Convert.ToInt32(settingUs.Length));
                        setting = Encoding.GetEncoding("gb2312").GetString(data);
                        settingUsr.Close();
                    }
                    else
                    {
                        BinaryReader settingUsr = new BinaryReader(settingUs, Encoding.GetEncoding("utf-8"));
                        byte[] data = new byte[settingUs.Length];
                        settingUsr.Read(data, 0, Convert.ToInt32(settingUs.Length));
                        setting = Encoding.GetEncoding("utf-8").GetString(data);
                        settingUsr.Close();
                    }
                }

                string analysislog = logpath + constValue.analysis;
                string analysis = "";
                // The analysis file is decoded with the same version rule as the settings file
                // above.
                using (FileStream settingAn = new System.IO.FileStream(analysislog, FileMode.Open))
                {
                    if (Convert.ToInt32(appversion) <= 2012)
                    {
                        BinaryReader settingAnr = new BinaryReader(settingAn, Encoding.GetEncoding("gb2312"));
                        byte[] data = new byte[settingAn.Length];
                        settingAnr.Read(data, 0, Convert.ToInt32(settingAn.Length));
                        analysis = Encoding.GetEncoding("gb2312").GetString(data);
                        settingAnr.Close();
                    }
                    else
                    {
                        BinaryReader settingAnr = new BinaryReader(settingAn, Encoding.GetEncoding("utf-8"));
                        byte[] data = new byte[settingAn.Length];
                        settingAnr.Read(data, 0, Convert.ToInt32(settingAn.Length));
                        analysis = Encoding.GetEncoding("utf-8").GetString(data);
                        settingAnr.Close();
                    }
                }

                SettingsDMaxM settingsM = new SettingsDMaxM();
                // Keys of the row passed to SettingsDMaxM.Insert: file name, begin, scene path,
                // raw settings text, the file list built below and the raw analysis text.
                Hashtable ht = new Hashtable();
                ht.Add("filename", fileName);
                ht.Add("begin", begin);
                ht.Add("fxfile", filepath);
                ht.Add("settings", setting);

                //生产非引用文件报告
                IEnumerable<string> unfileList = analysis.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).ToList();
                StringBuilder sb = new StringBuilder();
   

                string groupLabel = " 全部文件";
                for (int i = 0; i < unfileList.Count(); i++)
                {
                    string[] tmpFileItem = unfileList.ElementAt(i).Split(';');
                    // Each entry is the group label (with its leading space), constValue.splitStr,
                    // the second field of the line and ";". The line "x;a.png;found" adds " 全部文件"
                    // + splitStr + "a.png;".
                    sb.Append(groupLabel + constValue.splitStr + tmpFileItem[1] + ";");
                }

                ht.Add("unfilelist", System.Convert.ToString(sb));
                ht.Add("analysis", analysis);
                
                settingsM.Insert(ht);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maya分析方法
        /// </summary>
        private string MayaAnalysis(Hashtable ht, string begin, string filepath, string appDir, string fileName, string zippath, string zonetag)
        {
            // Records the start with type "0"; LoadStart can change begin through ref. mayaPython
            // then reads the scene's version and plugins, and optional plugin environment
            // variables are looked up. A configured Maya install is chosen and mayafx runs the
            // batch analysis. Returns begin as mayafx left it, or as LoadStart set it when no
            // install matched. On any exception it records "-1", shows a message and writes the
            // error to the log.
            try
            {
                ApplicationM appM = new ApplicationM();
                ht["type"] = "0";
                appM.LoadStart(ht, ref begin, zonetag);

                // This step has to come first, because the version matching and plugin lookup
                // below use the appVersion, realAppVersion, plugins and error values it returns.
                ApplicationM appInfo = mayaPython(filepath, zippath, fileName);
                Dictionary<string, object> dic_env = null;
                //非单机版时获取插件信息
                if (constValue.Plug_select == "maya")
                {
                    if (!string.IsNullOrEmpty(constValue.Plug_content) && appInfo.error == 0)
                    {
                        dic_env = SearchPlugInContent(appInfo, constValue.Plug_content, constValue.Plug_select);
                    }

                }

                // Same two-step lookup as for 3ds Max, but with appType 0. It first uses the first
                // four characters of realAppVersion, then those of appVersion.
                SoftwareSetting mysetting = constValue.globalSetting.SoftwareSetting.Where(a => a.appType == 0).FirstOrDefault(item => item.app == (appInfo.realAppVersion.Length >= 4 ? appInfo.realAppVersion.Substring(0, 4) : ""));
                if (mysetting != null && !string.IsNullOrEmpty(mysetting.path))
                {
                    begin = mayafx(begin, filepath, fileName, zippath, mysetting, dic_env);
                }
                else
                {
                    mysetting = constValue.globalSetting.SoftwareSetting.Where(a => a.appType == 0).FirstOrDefault(item => item.app == (appInfo.appVersion.Length >= 4 ? appInfo.appVersion.Substring(0, 4) : ""));
                    if (mysetting != null && !string.IsNullOrEmpty(mysetting.path))
                    {
                        begin = mayafx(begin, filepath, fileName, zippath, mysetting, dic_env);
                    }
                    else
                    {
                        new ApplicationM().UpdateStart(ht, "-1", begin);
                        String appversionx = "MaYa";
                        // Only the first four characters are parsed here, so an appVersion of
                        // "2018 x64" gives 2018 and the user is told to install that version and
                        // set the mayabatch.exe path.
                        if (Convert.ToInt16(appInfo.appVersion.Substring(0, 4)) >= 2010)
                        {
                            MessageBox.Show("分析" + fileName + "出错。请安装" + appversionx + appInfo.appVersion + "。并在设置画面选择mayabatch.exe路径(在maya安装路径下)。");
                        }
                        else
                        {
                            MessageBox.Show("分析" + fileName + "出错。不支持" + appversionx + appInfo.appVersion + "版本的文件。");
                        }

                    } 
                }
            
            }
            catch (Exception ex)
            {
                new ApplicationM().UpdateStart(ht, "-1", begin);
                MessageBox.Show("分析失败。");
                LogHelper.WriteLockLog("maya分析发生异常:" + ex.Message,true);
        }
            return begin;

        }

        /// <summary>
        /// Runs Maya in batch mode on the scene with a decrypted MEL script, adding any plugin
        /// environment variables. Then it reads the applications, analysis and settings files from
        /// zippath and stores them, in that order. begin is passed by ref to ReadApplications, so
        /// the value it returns is the one used to store the analysis and settings and the one this
        /// method returns.
        /// </summary>
        private string mayafx(string begin, string filepath, string fileName, string zippath, SoftwareSetting ss, Dictionary<string, object> dic_env)
        {
            Process proc = new Process();
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardOutput = true;
            // Standard error is not redirected: nothing reads it, and a full pipe would
            // block the child.
            proc.StartInfo.RedirectStandardError = false;
            proc.StartInfo.CreateNoWindow = true;
            StringBuilder sb = new StringBuilder();

            if (dic_env != null && dic_env.Count >0)
            {
                

                foreach (var item in dic_env)
                {
                    string key = item.Key;
                    // Forward slashes become backslashes, so "C:/p/bin" is stored as "C:\p\bin".
                    string value = item.Value.ToString();
                    value = value.Replace("/", "\\");
                    sb.AppendLine(("set " + key + "=" + value) ?? "");
                    // Each value is expanded against the child's environment as it stands at that
                    // moment. That covers the inherited variables plus any keys already set
                    // earlier in this loop.
                    proc.StartInfo.EnvironmentVariables[key] = ExpandVariables(value, proc.StartInfo.EnvironmentVariables);
                }
                LogHelper.WriteLockLog(sb.ToString(),true);
            }

            // selectStr holds the "set" lines plus a blank line. It is used only to log the full
            // command for remote plugins.
            sb.AppendLine();
            string selectStr = sb.ToString();
            string scriptDir = Path.Combine(constValue._OSPath, "BRIBEVAN", "Script");

            new PluginsM().SelectIsCheck();
            //检查文件调用脚本
            //处理exe地址
            string maya_bat = ss.path;
            // The executable path is given to Process without quotes. The quoted copy made next
            // only goes into the log text.
            proc.StartInfo.FileName = maya_bat;
            maya_bat = "\"" + maya_bat + "\"";
            // An empty analysis file is created if none exists, so ReadAnalysis can read a file
            // even when the script writes none.
            string outfile = Path.GetFullPath(zippath + "\\" + constValue.analysis);
            if (!File.Exists(outfile))
            {
                File.Create(outfile).Close();
            }

            string melScript = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"py","dist", "getFiles.mel");
            AesEncryptHelper.DecryptFile(constValue._Maya_filePath, melScript, "SCRIPT_KEY_PLACEHOLDER");
            // Maya gets -batch, the scene via -file and the MEL script via -script, followed by
            // the literal 1 and the output folder.
            string mayaArgs = "-batch -file \"" + filepath + "\" -script \"" + melScript + "\" 1 \"" + zippath + "\"";
            proc.StartInfo.Arguments = mayaArgs;
            if (constValue.Plug_select == "maya")
            {
                var cmdStr = selectStr + maya_bat + " " + mayaArgs;
                LogHelper.WriteLockLog("远程插件调用命令:" + cmdStr, true);
            }
            else
            {
                var cmdStr = maya_bat + " " + mayaArgs;
                LogHelper.WriteLockLog("本地插件执行的命令:"+ cmdStr, true);
            }
            proc.Start();
            // Standard output is read to the end before waiting, so the child cannot block on a
            // full pipe. The text is written to the log.
            string output = proc.StandardOutput.ReadToEnd();
            LogHelper.WriteLockLog("cmd指令:"+output, true);
            proc.WaitForExit();
            proc.Close();
            // Removes the decrypted script once Maya has exited, so the plain copy only exists
            // while the batch run is going.
            if (File.Exists(melScript))
            {
                File.Delete(melScript);
            }
            // Opens and closes the scene once more. If it cannot be opened, the exception goes up
            // to MayaAnalysis's catch and the run is marked failed.
            using (FileStream file = new System.IO.FileStream(filepath, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                file.Dispose();
            }

            string applications = zippath + @"\" + constValue.applications;

            // Must run before the other two reads, because it can change begin, which is then used
            // to store the analysis and settings.
            ApplicationM tmpApplication = ReadApplications(applications, filepath, fileName, ref begin);

            string analysislog = zippath + @"\" + constValue.analysis;
            ReadAnalysis(tmpApplication, analysislog, fileName, begin);

            string settingslog = zippath + @"\" + constValue.settings;
            ReadSettings(settingslog, fileName, begin); 

            return begin;
        }

        private static string ExpandVariables(string value, StringDictionary env)
        {
            // Replaces each %NAME% with that variable's value and leaves unknown names as they
            // are. With ROOT set to "D:\tools", "%ROOT%\bin" becomes "D:\tools\bin", while
            // "%NOPE%\bin" stays unchanged. StringDictionary ignores case, so %root% finds ROOT.
            return Regex.Replace(value, "%([^%]+)%", m => env.ContainsKey(m.Groups[1].Value) ? env[m.Groups[1].Value] : m.Value);
        }

        /// <summary>
        /// Runs the helper named by constValue.mayaexe with the quoted scene path and output folder
        /// and waits for it. It then reads the applications file the helper wrote into Outpath and
        /// deserializes it into an ApplicationM using the system default encoding.
        /// </summary>
        public ApplicationM mayaPython(String Inpath, string Outpath, string fileName)
        {

            Process proc = new Process();
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardOutput = true;
            // Standard error is not redirected: nothing reads it, and a full pipe would
            // block the child.
            proc.StartInfo.RedirectStandardError = false;
            proc.StartInfo.CreateNoWindow = true;

            new PluginsM().SelectIsCheck();

            //检查文件调用脚本
            string runPath = AppDomain.CurrentDomain.BaseDirectory;
            runPath = runPath + constValue.pypath + constValue.mayaexe;
            proc.StartInfo.FileName = runPath;
            proc.StartInfo.Arguments = "\"" + Inpath + "\" \"" + Outpath + "\"";
            proc.Start();
            // Reading all output before WaitForExit keeps the child from stalling on a full output
            // pipe.
            string output = proc.StandardOutput.ReadToEnd();
            proc.WaitForExit();
            proc.Close();

            //要打开json文件
            string path = Outpath + "\\" + constValue.applications;

            //先读出文件流的长度，然后定义和文件流等长的字节数组
            using (FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Open, FileAccess.Read))

            {
                BinaryReader reader = new BinaryReader(file);

                byte[] data = new byte[file.Length];

                reader.Read(data, 0, Convert.ToInt32(file.Length));

              string json = Encoding.Default.GetString(data);

               JavaScriptSerializer serializer = new JavaScriptSerializer();
               // The file is read as one byte array sized to its length and decoded in one step,
               // so partial reads are not handled.
               return (ApplicationM)serializer.Deserialize(json, typeof(ApplicationM));
            }
        }

        /// <summary>
        /// 准备日志目录并启动分析线程
        /// </summary>
        public ScenariosAnalysisM LogSetting(ScenariosAnalysisM sm, string fileName, string filepath, string str, string outfile, string zippath, Hashtable hta)
        {
            // The per-file log folder sits under str + pypath + log. An existing folder is deleted
            // and created again, so each run starts with it empty.
            string logDicPath = str + constValue.pypath + constValue.log + "\\" + fileName;
            if (System.IO.Directory.Exists(logDicPath))
            {
                DirFile.DeleteFile(logDicPath, true);
            }
            if (!System.IO.Directory.Exists(logDicPath))
            {
                System.IO.Directory.CreateDirectory(logDicPath);
            }



            Hashtable analysisArgs = new Hashtable();
            // Threadrun reads every key written here except "zipFrom". Only the Maya branch
            // adds "outfile", and only the 3ds Max branch adds "zipFrom".
            if (Convert.ToString(hta["type"]).Equals("1"))
            {
                #region dmax
                analysisArgs.Add("filepath", filepath);
                analysisArgs.Add("filespath", outfile);
                analysisArgs.Add("str", str);
                analysisArgs.Add("fileName", fileName);
                analysisArgs.Add("zippath", zippath);
                analysisArgs.Add("zipFrom", Convert.ToString(hta["zipFrom"]));
                analysisArgs.Add("type", "1");
                analysisArgs.Add("begin", Convert.ToString(hta["begin"]));
                #endregion dmax
            }
            else
            {
                #region maya
                analysisArgs.Add("filepath", filepath);
                string sceneName = Path.GetFileName(filepath);
                // The scene's file name is removed from its full path, leaving the folder with a
                // trailing separator: "D:\proj\a.mb" gives "D:\proj\".
                analysisArgs.Add("filespath", filepath.Replace(sceneName, ""));
                analysisArgs.Add("str", str);
                analysisArgs.Add("fileName", fileName);
                analysisArgs.Add("zippath", zippath);
                analysisArgs.Add("outfile", outfile);
                analysisArgs.Add("type", "0");
                analysisArgs.Add("begin", Convert.ToString(hta["begin"]));
                #endregion maya
            }
            // A background thread does not keep the application alive when it closes. The analysis
            // runs off the calling thread, so this method returns at once with sm unchanged.
            new Thread(new ParameterizedThreadStart(Threadrun))
            {
                IsBackground = true
            }.Start(analysisArgs);

            return sm;
        }

        /// <summary>
        /// Blocks whichever thread raises it for 7000 ms and does nothing else.
        /// </summary>
        private void proc_Exited(object sender, EventArgs e)
        {
            Thread.Sleep(7000);
        }

        /// <summary>
        /// Fills the 3ds Max task settings from the stored settings: frameRange "1*100*2" gives
        /// Begin "1", End "100" and FrameSpace "2", and resolution "1920*1080" gives With "1920"
        /// and Hight "1080". The scene and plugin lists are always cleared, but they are only
        /// refilled when tmpsettings is not null. In the camera lists, empty names are skipped.
        /// </summary>
        private ScenariosAnalysisM ConvertDmaxScenariosAnalysisM(ScenariosAnalysisM sm, ApplicationM tmpApplication, SettingsDMaxM tmpsettings, List<CheckRetroactionM> aym)
        {
            int Count = 0;
            if (tmpsettings != null)
            {
                string[] settingsframe = tmpsettings.frameRange.Split('*');
                FrameM frame = new FrameM();
                frame.Begin = settingsframe[0];
                frame.End = settingsframe[1];

                sm.TackSetting.CheckNum = "5";
                sm.TackSetting.Frame = frame;
                sm.TackSetting.FrameSpace = settingsframe[2];
                sm.TackSetting.With = tmpsettings.resolution.Split('*')[0];
                sm.TackSetting.Hight = tmpsettings.resolution.Split('*')[1];

                sm.TackSetting.outputType = tmpsettings.outputType;                               // dmax 有多出此项配置
                sm.TackSetting.VR_MissVRfile = tmpsettings.VR_MissVRfile;  // dmax 有多出此项配置
            }
            Count = sm.TackSetting.Scene.Count;
            // Removes the item at index 0 as many times as there were items, which empties the
            // list in place.
            for (int i = 0; i < Count; i++) sm.TackSetting.Scene.RemoveAt(0);
            if (tmpsettings != null)
            {
                foreach (string s in tmpsettings.renderCameras)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        SceneM mSM = new SceneM();
                        mSM.Scene = s;
                        mSM.start = "True";
                        sm.TackSetting.Scene.Add(mSM);
                    }
                }
                foreach (string s in tmpsettings.otherCameras)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        SceneM mSM = new SceneM();
                        mSM.Scene = s;
                        mSM.start = "False";
                        sm.TackSetting.Scene.Add(mSM);
                    }
                }
                sm.TackSetting.VersionCurrent = constValue.dmax + tmpsettings.appVersion;
            }
            Count = sm.TackSetting.PlugIn.Count;
            for (int i = 0; i < Count; i++) sm.TackSetting.PlugIn.RemoveAt(0);
            if (tmpsettings != null)
            {
                // Each plugin is a Hashtable. PlugIn is set to "key value" for every entry, so
                // with several entries only the last one enumerated is kept; {"VRay":"3.6"} gives
                // "VRay 3.6".
                foreach (Hashtable item in tmpsettings.plugins)
                {
                    PlugInM mPI = new PlugInM();
                    string Value = "";
                    foreach (DictionaryEntry de in item)
                    {
                        string key = Convert.ToString(de.Key);
                        Value = Convert.ToString(de.Value);
                        mPI.PlugIn = key + " " + Value;
                    }
                    sm.TackSetting.PlugIn.Add(mPI);
                }
            }
            return sm;
        }
        /// <summary>
        /// 转换显示载体
        /// </summary>
        /// <param name="tmpsettings"></param>
        /// <param name="tmpApplication"></param>
        /// <returns>ScenariosAnalysisM</returns>
        private ScenariosAnalysisM ConvertScenariosAnalysisM(ScenariosAnalysisM sm, ApplicationM tmpApplication, SettingM tmpsettings)
        {
            // Fills the Maya task settings from the application info and settings. The frame and
            // size are split on '*' just as in the 3ds Max version. Feedback, scene, layer,
            // version and plugin lists are emptied and rebuilt. Cameras and render layers are
            // added even when empty, while empty other-layer names are skipped.
            int Count = sm.CheckRetroaction.Count;
            for (int i = 0; i < Count; i++) sm.CheckRetroaction.RemoveAt(0);
            string[] settingsframe = tmpsettings.frameRange.Split('*');
            FrameM frame = new FrameM();
            frame.Begin = settingsframe[0];
            frame.End = settingsframe[1];

            sm.TackSetting.CheckNum = "5";
            sm.TackSetting.Frame = frame;
            sm.TackSetting.FrameSpace = settingsframe[2];
            sm.TackSetting.With = tmpsettings.resolution.Split('*')[0];
            sm.TackSetting.Hight = tmpsettings.resolution.Split('*')[1];

            Count = sm.TackSetting.Scene.Count;
            for (int i = 0; i < Count; i++) sm.TackSetting.Scene.RemoveAt(0);
            Count = sm.TackSetting.RenderLayers.Count;
            for (int i = 0; i < Count; i++) sm.TackSetting.RenderLayers.RemoveAt(0);
            foreach (string s in tmpsettings.renderCameras)
            {
                SceneM mSM = new SceneM();
                mSM.Scene = s;
                mSM.start = "True";
                sm.TackSetting.Scene.Add(mSM);
            }
            foreach (string s in tmpsettings.otherCameras)
            {
                SceneM mSM = new SceneM();
                mSM.Scene = s;
                mSM.start = "False";
                sm.TackSetting.Scene.Add(mSM);
            }
            foreach (string s in tmpsettings.renderLayers)
            {
                renderLayersM mRL = new renderLayersM();
                mRL.Layer = s;
                mRL.start = "True";
                sm.TackSetting.RenderLayers.Add(mRL);
            }
            foreach (string s in tmpsettings.otherLayers)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    renderLayersM mRL = new renderLayersM();
                    mRL.Layer = s;
                    mRL.start = "False";
                    sm.TackSetting.RenderLayers.Add(mRL);
                }
            }
            //Version
            Count = sm.TackSetting.Version.Count;
            for (int i = 0; i < Count; i++) sm.TackSetting.Version.RemoveAt(0);
            // The version choices come from the fixed constValue.Version list, each prefixed with
            // constValue.maya, not from the scene.
            foreach (string s in constValue.Version)
            {
                VersionM mVersion = new VersionM();
                mVersion.Version = constValue.maya + s;
                sm.TackSetting.Version.Add(mVersion);
            }
            // Only the part before the first space is kept: "2018 x64" gives constValue.maya +
            // "2018".
            sm.TackSetting.VersionCurrent = constValue.maya + tmpApplication.appVersion.Split(' ')[0];
            Count = sm.TackSetting.PlugIn.Count;
            for (int i = 0; i < Count; i++) sm.TackSetting.PlugIn.RemoveAt(0);

            //Plugin
            string[] PlugInArr = constValue.PlugIn;

            foreach (Hashtable item in tmpApplication.plugins)
            {
                PlugInM mPI = new PlugInM();
                string Value = "";
                foreach (DictionaryEntry de in item)
                {
                    string key = Convert.ToString(de.Key);
                    Value = Convert.ToString(de.Value);
                    mPI.PlugIn = key + " " + Value;
                }
                sm.TackSetting.PlugIn.Add(mPI);
            }
            sm.TackSetting.renderer = tmpsettings.renderer;

            return sm;
        }

        private SettingM ReadSettings(string settingslog, string fileName, string begin)
        {
            // Reads the whole settings file, decodes it with the system default encoding, parses
            // it and stores the raw text under the file name and begin when it is not empty.
            // Returns the parsed object.
            FileStream settingsUs = new System.IO.FileStream(settingslog, FileMode.Open, FileAccess.Read);
            BinaryReader settingsUsr = new BinaryReader(settingsUs);
            byte[] datasettings = new byte[settingsUs.Length];
            settingsUsr.Read(datasettings, 0, Convert.ToInt32(settingsUs.Length));
            string readsettings = Encoding.Default.GetString(datasettings);

            //解析settings
            ComMethods comMethod2 = new ComMethods();
            SettingM settingM = comMethod2.Deserialize<SettingM>(readsettings);
            if (!string.IsNullOrEmpty(readsettings))
            {
                new SettingM().Insert(fileName, readsettings, begin);
            }

            settingsUsr.Close();
            settingsUs.Close();

            return settingM;
        }


        public ApplicationM ReadApplications(string applicationslog, string filepath, string fileName, ref string begin)
        {
            string extension = Path.GetExtension(filepath);
            // Reads the whole applications file with the system default encoding, parses it into
            // ApplicationM and stores the raw JSON along with the path of the package. Insert can
            // change begin, which is handed back to the caller.
            FileStream stream = new System.IO.FileStream(applicationslog, FileMode.Open, FileAccess.Read);

            BinaryReader reader = new BinaryReader(stream);
            byte[] data = new byte[stream.Length];
            reader.Read(data, 0, Convert.ToInt32(stream.Length));

            //application.json数据库存储
            string applicationsJson = Encoding.Default.GetString(data);

            //ScenariosAnalysisM 解析
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            ApplicationM tmpApplication = (ApplicationM)serializer.Deserialize(applicationsJson, typeof(ApplicationM));
            if (!string.IsNullOrEmpty(applicationsJson))
            {
                // Builds the package path from the scene's folder, constValue.zipdic and the file
                // name without its extension plus constValue.ziptype. "D:\proj\a.mb" with fileName
                // "a.mb" gives "D:\proj" + zipdic + "\a" + ziptype.
                new ApplicationM().Insert(fileName, filepath.Replace("\\" + fileName, "") + constValue.zipdic + "\\" + fileName.Replace(extension, "") + constValue.ziptype, applicationsJson,ref begin);
            }


            reader.Close();
            stream.Close();

            return tmpApplication;
        }


        public ScenariosAnalysisM SelectDbLog(string fileName, ScenariosAnalysisM sm, string begin)
        {
            DataTable dt = new DataTable();
            // Only the first matching row is used. If nothing matches, sm is returned unchanged.
            dt = new ApplicationM().Select(fileName, begin);
            if (dt.Rows.Count > 0)
            {
                string application = Convert.ToString(dt.Rows[0]["applications"]);
                ComMethods comMethod = new ComMethods();

                //json字符串解析
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                ApplicationM appM = (ApplicationM)serializer.Deserialize(application, typeof(ApplicationM));

                string setting = Convert.ToString(dt.Rows[0]["settings"]);

                //json字符串解析
                SettingM settingM = comMethod.Deserialize<SettingM>(setting);

                // Both JSON values must parse before anything is mapped, so a row with one bad
                // column leaves sm as it was.
                if (appM == null || settingM == null)
                {
                    return sm;
                }
                ConvertScenariosAnalysisM(sm, appM, settingM);
            }
            return sm;
        }


        public ScenariosAnalysisM DmaxSelectDbLog(string fileName, ScenariosAnalysisM sm, string begin)
        {
            DataTable dt = new DataTable();
            dt = new ApplicationM().Select(fileName, begin);
            if (dt.Rows.Count > 0)
            {
                ComMethods comMethod = new ComMethods();
                string application = Convert.ToString(dt.Rows[0]["applications"]);

                JavaScriptSerializer serializer = new JavaScriptSerializer();
                string setting = Convert.ToString(dt.Rows[0]["settings"]);

                // Only the settings column is needed here. If it does not parse, the mapping runs
                // with null settings and only clears the scene and plugin lists.
                SettingsDMaxM tmpSettingsM = serializer.Deserialize<SettingsDMaxM>(setting);

                ConvertDmaxScenariosAnalysisM(sm, null, tmpSettingsM, null);
            }
            return sm;
        }

        private void ReadAnalysis(ApplicationM tmpApplication, string analysislog, string fileName, string begin)
        {
            // The file exists here because mayafx creates it before Maya runs. Empty text is not
            // stored.
            string readAnalysis = File.ReadAllText(analysislog);
            if (!string.IsNullOrEmpty(readAnalysis))
            {
                new AnalysisM().UpdateAnalysis(fileName, readAnalysis, begin);
            }
        }

        public DataTable LogSettingSelect(FileM fm)
        {
            // Loads the saved page settings for this file name and begin value.
            LogPageSetting lps = new LogPageSetting();
            lps.filename = fm.filename;
            lps.begin = fm.begin;
            return lps.Select();
        }


        /// <summary>
        /// Saves the user's choices for a Maya file. Plugins count when CurrentPlugIn is "true" in
        /// any case, and scenes and layers count when start is "true" in any case. Renderer, size
        /// and frame range are copied, and everything is inserted under the file name and begin.
        /// </summary>
        public void LogSettingUpdate(FileM fm, ScenariosAnalysisM Scenariosdata, ObservableCollection<PlugInM> ptemp)
        {

            LogPageSetting lps = new LogPageSetting();

            lps.Version = Scenariosdata.TackSetting.VersionCurrent;
            lps.cpu = Scenariosdata.TackSetting.CheckNum;
            foreach (PlugInM tmpM in ptemp)
            {
                if (tmpM.CurrentPlugIn.ToUpper().Equals("TRUE"))
                {
                    lps.PlugIn.Add(tmpM.PlugIn);
                }
            }
            foreach (SceneM tmpM in Scenariosdata.TackSetting.Scene)
            {
                if (tmpM.start.ToUpper().Equals("TRUE"))
                {
                    lps.Scene.Add(tmpM.Scene);
                }
            }
            foreach (renderLayersM tmpM in Scenariosdata.TackSetting.RenderLayers)
            {
                if (tmpM.start.ToUpper().Equals("TRUE"))
                {
                    lps.Layer.Add(tmpM.Layer);
                }
            }

            lps.renderer = Scenariosdata.TackSetting.renderer;
            lps.With = Scenariosdata.TackSetting.With;
            lps.Hight = Scenariosdata.TackSetting.Hight;

            LogPageFrame lpf = new LogPageFrame();
            lpf.FrameSpace = Scenariosdata.TackSetting.FrameSpace;
            lpf.Begin = Scenariosdata.TackSetting.Frame.Begin;
            lpf.End = Scenariosdata.TackSetting.Frame.End;

            lps.Frame = lpf;

            lps.begin = fm.begin;
            lps.filename = fm.filename;

            lps.Insert();
        }


        /// <summary>
        /// Saves the 3ds Max choices. Unlike the Maya version, it stores no layers or renderer,
        /// adds the light render model, and selects scenes only when start is exactly "True", the
        /// value that ConvertDmaxScenariosAnalysisM writes.
        /// </summary>
        public void LogDmaxSettingUpdate(FileM fm, ScenariosAnalysisM Scenariosdata, ObservableCollection<PlugInM> ptemp,model.LightRenderModel lrm)
        {

            LogPageSetting lps = new LogPageSetting();
            lps.Version = Scenariosdata.TackSetting.VersionCurrent;
            lps.cpu = Scenariosdata.TackSetting.CheckNum;
            foreach (PlugInM tmpM in ptemp)
            {
                if (tmpM.CurrentPlugIn.ToUpper().Equals("TRUE"))
                {
                    lps.PlugIn.Add(tmpM.PlugIn);
                }
            }
            foreach (SceneM tmpM in Scenariosdata.TackSetting.Scene)
            {
                if (tmpM.start.Equals("True"))
                {
                    lps.Scene.Add(tmpM.Scene);
                }
            }

            lps.With = Scenariosdata.TackSetting.With;
            lps.Hight = Scenariosdata.TackSetting.Hight;

            LogPageFrame lpf = new LogPageFrame();
            lpf.FrameSpace = Scenariosdata.TackSetting.FrameSpace;
            lpf.Begin = Scenariosdata.TackSetting.Frame.Begin;
            lpf.End = Scenariosdata.TackSetting.Frame.End;

            lps.Frame = lpf;

            lps.begin = fm.begin;
            lps.filename = fm.filename;

            lps.LightRenderModel = lrm;

            lps.Insert();
        }

        /// <summary>
        /// With JavaScriptSerializer, nested JSON objects come back as Dictionary&lt;string,
        /// object&gt; and arrays as object[]. The casts in SearchPlugInContent depend on that.
        /// </summary>
        private T Deserialize<T>(string json)
        {
            JavaScriptSerializer jss = new JavaScriptSerializer();
            return jss.Deserialize<T>(json);
        }

        /// <summary>
        /// 搜寻常规插件
        /// </summary>
        /// <param name="appm">读取到的application.json</param>
        /// <param name="content">插件配置文件内容</param>
        /// <param name="pluginType">插件类型</param>
        /// <returns>插件名，插件配置路径</returns>
        private Dictionary<string, object> SearchPlugInContent(ApplicationM appm, string content, string pluginType)
        {
            // Expects content shaped as {type: {pluginName: [{version, appVersion, env: [{VAR:
            // value}]}]}}. For each configured plugin that the scene also uses, it takes the first
            // entry whose version and appVersion match the scene, and merges that entry's env maps
            // into one dictionary. Exceptions go to MayaAnalysis, which reports the failure.
            Dictionary<string, object> env = new Dictionary<string, object>();
            try
            {
                Dictionary<string, object> module_json = (Dictionary<string, object>)Deserialize<Hashtable>(content)[pluginType];

                foreach (var content_item in module_json)
                {
                    foreach (Hashtable item in appm.plugins)
                    {
                        foreach (DictionaryEntry de in item)
                        {
                            string key = de.Key.ToString();
                            if (content_item.Key == key)
                            {
                                foreach (Dictionary<string, object> versionEntry in (object[])content_item.Value)
                                {
                                    // Both the plugin version and the scene's appVersion must
                                    // match as text exactly, so "3.6" will not match "3.60".
                                    if (versionEntry["version"].ToString() == de.Value.ToString() && versionEntry["appVersion"].ToString() == appm.appVersion)
                                    {
                                        foreach (Dictionary<string, object> item_env in (object[])versionEntry["env"])
                                        {
                                            foreach (KeyValuePair<string, object> kv in item_env)
                                            {
                                                // When two matched entries set the same variable,
                                                // the values are joined with ';': PATH "a" and then
                                                // PATH "b" become "a;b".
                                                if (env.Keys.Contains(kv.Key))
                                                {
                                                    env[kv.Key] = env[kv.Key] + ";" + kv.Value;
                                                }
                                                else
                                                {
                                                    env.Add(kv.Key, kv.Value);
                                                }
                                            }
                                        }

                                        // Stops at the first version entry that matches, so later
                                        // duplicates for the same plugin and version are ignored.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                   
                }
            }
            catch (Exception )
            {
                throw;
            }
             
            return env;
        }


    }
}
