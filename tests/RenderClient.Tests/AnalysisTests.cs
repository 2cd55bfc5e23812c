/*
 * Each test runs one step of a scene analysis in its own temp folder, with a fresh database user
 * from TestDb.NewUser. StartAnalysis inserts the row an analysis begins with and returns its begin
 * value, which later steps use as the row's key. A test then writes the settings.conf,
 * analysis.log or applications.conf that the analysis programs would leave, calls the
 * ScenariosAnalysisBu step and reads back what it stored. The constructor sets MONO_PATH and makes
 * the folder; Dispose puts MONO_PATH back and deletes the folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using RenderClient.Module;
using Xunit;

namespace RenderClient.Tests
{
    /// <summary>
    /// The steps of a scene analysis as ScenariosAnalysisBu joins them. The threads that run a
    /// whole analysis (Threadrun's MayaAnalysis/DmaxAnalysis) show WPF message boxes and can't run
    /// under Mono, so their public steps are run one after another here.
    /// </summary>
    public class AnalysisTests : IDisposable
    {
        /// <summary>
        /// A 3ds Max settings.conf whose renderCameras list ends with an empty name. The expected
        /// rows in MaxSceneStoresItsSettingsAndUnfoundFilesForTheTaskSettings hold no row for that
        /// empty name.
        /// </summary>
        private const string MaxSettings = "{\"renderCameras\":[\"Camera001\",\"\"],\"otherCameras\":[\"Camera002\"],\"resolution\":\"1920*1080\",\"appVersion\":\"2014\",\"realAppVersion\":\"2014\",\"plugins\":[{\"VRay\":\"3.00.03\"}],\"frameRange\":\"0*100*1\",\"outputType\":\"tga\",\"VR_MissVRfile\":\"0\",\"dontRendImage\":\"0\"}";
        /// <summary>
        /// An analysis log: a JSON summary line, then one "missing;&lt;path&gt;" line per unfound
        /// file, each ended by CRLF.
        /// </summary>
        private const string MaxAnalysis = "{\"global\":{\"allFiles\":3,\"missingFiles\":2}}\r\nmissing;D:\\tex\\wood.jpg\r\nmissing;D:\\tex\\sky.hdr\r\n";
        /// <summary>
        /// An applications.conf in the shape getInfo.exe writes, with appVersion "2016 x64" and
        /// realAppVersion "2016"; the key "appTpye" is spelled as the reader expects it.
        /// </summary>
        private const string MayaApplications = "{\"plugins\":[{\"vrayformaya\":\"3.10.01\"},{\"mtoa\":\"1.2.4.0\"}],\"appVersion\":\"2016 x64\",\"realAppVersion\":\"2016\",\"appTpye\":0,\"error\":0}";
        /// <summary>
        /// otherLayers ends with an empty name, and the expected rows list only "layer2 False" for
        /// it.
        /// </summary>
        private const string MayaSettings = "{\"renderCameras\":[\"persp\"],\"otherCameras\":[\"top\"],\"renderLayers\":[\"masterLayer\"],\"otherLayers\":[\"layer2\",\"\"],\"frameRange\":\"1*100*1\",\"resolution\":\"1920*1080\",\"renderer\":\"vray\"}";

        /// <summary>
        /// xUnit makes a new instance for each test, so the Guid gives each test a folder of its
        /// own.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "AnalysisTests" + Guid.NewGuid().ToString("N"));
        private readonly ScenariosAnalysisBu bu = new ScenariosAnalysisBu();
        /// <summary>
        /// Saved so that Dispose can restore it; a null here makes SetEnvironmentVariable remove
        /// the variable again.
        /// </summary>
        private readonly string monoPath = Environment.GetEnvironmentVariable("MONO_PATH");

        public AnalysisTests()
        {
            Directory.CreateDirectory(dir);
            // Under the test host the base folder has no trailing separator, so the programs are
            // started as "...net48\py\dist\x.exe"; Mono then looks for their libraries beside
            // "...net48", and MONO_PATH points it at py/dist.
            Environment.SetEnvironmentVariable("MONO_PATH", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "py", "dist"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MONO_PATH", monoPath);
            // Recursive delete, because the analysis steps and the zip step leave subfolders and
            // files here.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The row that an analysis starts with (LoadStart, as MayaAnalysis and DmaxAnalysis call
        /// it), with the work folder and zip path of FileAnalysis; returns the row's begin.
        /// </summary>
        private string StartAnalysis(string scene, string type, out Hashtable ht)
        {
            // Keys that LoadStart and the later steps read: the scene's name and path, the work
            // folder ("outfile"), the zip path and the scene type ("0" Maya, "1" 3ds Max).
            ht = new Hashtable();
            ht["fileName"] = Path.GetFileName(scene);
            ht["filepath"] = scene;
            ht["outfile"] = Path.Combine(dir, "20261214100000");
            // The zip goes in a sibling folder with "un" appended and is named after the scene, so
            // shot.ma gives shot.zip.
            ht["zippath"] = Path.Combine(dir, "20261214100000un", Path.GetFileNameWithoutExtension(scene) + ".zip");
            ht["type"] = type;
            // Made before LoadStart because the later steps write their conf files into this
            // folder.
            Directory.CreateDirectory((string)ht["outfile"]);
            string begin = "";
            // LoadStart fills begin through the ref parameter. The tests then pass that value to
            // every Select, so each step reaches this same row.
            new ApplicationM().LoadStart(ht, ref begin, "STORAGE_WUXI");
            return begin;
        }

        /// <summary>
        /// Flattens the task settings into strings so one assertion can compare them all. For
        /// example, begin 0, end 100 and frame step 1 give "0-100/1", and a camera that is rendered
        /// gives "Camera001 True". With no settings read, the frame and resolution entries come out
        /// as "-/" and "*".
        /// </summary>
        private static List<string> Shown(ScenariosAnalysisM sm)
        {
            TackSettingM t = sm.TackSetting;
            List<string> shown = new List<string> { t.VersionCurrent, t.Frame.Begin + "-" + t.Frame.End + "/" + t.FrameSpace, t.With + "*" + t.Hight };
            shown.AddRange(t.Scene.Select(s => s.Scene + " " + s.start));
            shown.AddRange(t.RenderLayers.Select(l => l.Layer + " " + l.start));
            shown.AddRange(t.PlugIn.Select(p => p.PlugIn));
            return shown;
        }

        [Fact]
        public void MayaSceneGivesTheVersionAndPluginsItNamesToItsRow()
        {
            TestDb.NewUser();
            string scene = Path.Combine(dir, "shot.ma");
            // The two expected plugins come from the two "requires -nodeType" statements, the
            // second spread over two lines. The bare requires "notAPlugin" line is not expected
            // among them.
            File.WriteAllLines(scene, new[]
            {
                "//Maya ASCII 2016 scene",
                "//Name: shot.ma",
                "",
                "requires maya \"2016\";",
                "requires -nodeType \"VRaySettingsNode\" \"vrayformaya\" \"3.10.01\";",
                "requires -nodeType \"aiOptions\"",
                "         \"mtoa\" \"1.2.4.0\";",
                "currentUnit -l centimeter -a degree -t film;",
                "fileInfo \"application\" \"maya\";",
                "fileInfo \"version\" \"2016\";",
                "createNode transform -s -n \"persp\";",
                "requires \"notAPlugin\" \"1.0\";",
            });
            Hashtable ht;
            string begin = StartAnalysis(scene, "0", out ht);
            string outdir = (string)ht["outfile"];
            // An earlier run's longer JSON is replaced whole.
            File.WriteAllText(outdir + @"\" + constValue.applications, MayaApplications.Replace("]", ",{\"yeti\":\"2.0.17\"}]"));

            // getinfo rewrites applications.conf from the scene, so the yeti entry left by the
            // earlier JSON must not appear in the result.
            ApplicationM app = bu.mayaPython(scene, outdir, "shot.ma");
            Assert.Equal("2016", app.appVersion);
            Assert.Equal(new[] { "vrayformaya 3.10.01", "mtoa 1.2.4.0" }, app.plugins.Select(p => p.Keys.Cast<string>().Single() + " " + p.Values.Cast<string>().Single()));

            string rowBegin = begin;
            // The row already exists, so the begin passed by ref is expected back unchanged.
            ApplicationM read = bu.ReadApplications(outdir + @"\" + constValue.applications, scene, "shot.ma", ref rowBegin);
            Assert.Equal(begin, rowBegin);
            Assert.Equal(2, read.plugins.Count);
            // After ReadApplications the row's start is "1" and its applications column holds the
            // JSON that was read.
            System.Data.DataRow row = new ApplicationM().Select("shot.ma", begin).Rows[0];
            Assert.Equal("1", row["start"]);
            ApplicationM stored = new ComMethods().Deserialize<ApplicationM>(Convert.ToString(row["applications"]));
            Assert.Equal("2016", stored.appVersion);
            Assert.Equal("3.10.01", stored.plugins[0]["vrayformaya"]);

            // A binary scene's shorter JSON replaces the ASCII one; a scene that can't be read is an error.
            File.WriteAllText(Path.Combine(dir, "shot.mb"), "FOR4XFRM");
            Assert.Empty(bu.mayaPython(Path.Combine(dir, "shot.mb"), outdir, "shot.mb").plugins);
            Assert.Equal(1, new getinfo().getApplication(Path.Combine(dir, "gone.ma"), dir).error);
        }

        [Fact]
        public void MaxSceneStoresItsSettingsAndUnfoundFilesForTheTaskSettings()
        {
            TestDb.NewUser();
            Hashtable ht;
            string begin = StartAnalysis(@"D:\scenes\shot.max", "1", out ht);
            // A trailing separator is added because the constValue file names are appended to this
            // path directly.
            string outdir = (string)ht["outfile"] + Path.DirectorySeparatorChar;
            File.WriteAllBytes(outdir + constValue.settings, Encoding.UTF8.GetBytes(MaxSettings));
            File.WriteAllBytes(outdir + constValue.analysis, Encoding.UTF8.GetBytes(MaxAnalysis));

            // The last argument is the 3ds Max version of the scene. true means settings.conf and
            // the log were read and stored.
            Assert.True(bu.ReadDmaxLog(outdir, "shot.max", ref begin, ht, "2014"));

            FileM row = new ScenariosAnalysisFileM().Select("shot.max", begin);
            Assert.Equal("完成", row.start);
            Assert.Equal(@"D:\scenes\shot.max", row.fxfile);
            Assert.Equal(MaxAnalysis, row.analysis);
            // Each "missing;" line becomes " 全部文件|<path>;" and the entries are joined in log
            // order.
            Assert.Equal(@" 全部文件|D:\tex\wood.jpg; 全部文件|D:\tex\sky.hdr;", row.unfilelist);
            ScenariosAnalysisM sm = bu.DmaxSelectDbLog("shot.max", new ScenariosAnalysisM(), begin);
            // The frameRange "0*100*1" shows as "0-100/1". Camera002, from otherCameras, shows as
            // not rendered.
            Assert.Equal(new[] { "3dsMax 2014", "0-100/1", "1920*1080", "Camera001 True", "Camera002 False", "VRay 3.00.03" }, Shown(sm));
            Assert.Equal("tga", sm.TackSetting.outputType);
            Assert.Equal("0", sm.TackSetting.VR_MissVRfile);
        }

        [Fact]
        public void MaxLogsAreReadInTheirVersionsEncodingAndBadOnesAreRefused()
        {
            TestDb.NewUser();
            Hashtable ht;
            string begin = StartAnalysis(@"D:\scenes\old.max", "1", out ht);
            string outdir = (string)ht["outfile"] + Path.DirectorySeparatorChar;

            // No settings.conf: the analysis failed.
            Assert.False(bu.ReadDmaxLog(outdir, "old.max", ref begin, ht, "2012"));

            // 3ds Max 2012 and older write gb2312.
            Encoding gb2312 = Encoding.GetEncoding("gb2312");
            // The non-ASCII camera name and file name are read correctly only if the 2012 version
            // makes the reader decode gb2312.
            File.WriteAllBytes(outdir + constValue.settings, gb2312.GetBytes(MaxSettings.Replace("Camera001", "摄像机01").Replace("2014", "2012")));
            // The last missing line has no CRLF after it and is still counted.
            File.WriteAllBytes(outdir + constValue.analysis, gb2312.GetBytes("{}\r\nmissing;木纹.jpg"));
            Assert.True(bu.ReadDmaxLog(outdir, "old.max", ref begin, ht, "2012"));
            Assert.Equal(" 全部文件|木纹.jpg;", new ScenariosAnalysisFileM().Select("old.max", begin).unfilelist);
            Assert.Equal("摄像机01", bu.DmaxSelectDbLog("old.max", new ScenariosAnalysisM(), begin).TackSetting.Scene[0].Scene);

            // A version that is not a number, or a missing-file line without ';', is refused and
            // leaves the row as it was.
            Assert.False(bu.ReadDmaxLog(outdir, "old.max", ref begin, ht, "2012 x64"));
            File.WriteAllText(outdir + constValue.analysis, "{}\r\nwood.jpg");
            Assert.False(bu.ReadDmaxLog(outdir, "old.max", ref begin, ht, "2012"));
            // The unfound list still holds the gb2312 reading, so neither refused call changed the
            // row.
            Assert.Equal(" 全部文件|木纹.jpg;", new ScenariosAnalysisFileM().Select("old.max", begin).unfilelist);
        }

        [Fact]
        public void RenderSettingsOfAnAnalysisAreShownAndKept()
        {
            TestDb.NewUser();
            Hashtable ht;
            string begin = StartAnalysis(@"D:\scenes\shot.ma", "0", out ht);
            // What ReadApplications and ReadSettings store from the analysis.
            new ApplicationM().Insert("shot.ma", "", MayaApplications, ref begin);
            new SettingM().Insert("shot.ma", MayaSettings, begin);

            ScenariosAnalysisM sm = bu.SelectDbLog("shot.ma", new ScenariosAnalysisM(), begin);
            // Cameras, then layers, then plugins. The empty name in otherLayers gives no row.
            Assert.Equal(new[] { "maya 2016", "1-100/1", "1920*1080", "persp True", "top False", "masterLayer True", "layer2 False", "vrayformaya 3.10.01", "mtoa 1.2.4.0" }, Shown(sm));
            Assert.Equal("vray", sm.TackSetting.renderer);
            // The versions offered for a Maya scene are listed here.
            Assert.Equal(new[] { "maya 2012", "maya 2013", "maya 2014" }, sm.TackSetting.Version.Select(v => v.Version));

            // The user ticks a layer and a plugin and saves: only the ticked ones are kept.
            sm.TackSetting.RenderLayers[1].start = "TRUE";
            // The plugin at index 1 is mtoa. Only it is ticked, so it is the only plugin expected
            // in the saved settings.
            sm.TackSetting.PlugIn[1].CurrentPlugIn = "true";
            FileM fm = new ScenariosAnalysisFileM().Select("shot.ma", begin);
            bu.LogSettingUpdate(fm, sm, sm.TackSetting.PlugIn);
            // Saved twice on purpose: the single row expected below shows that a second save
            // replaces the first.
            bu.LogSettingUpdate(fm, sm, sm.TackSetting.PlugIn);

            System.Data.DataTable saved = bu.LogSettingSelect(fm);
            Assert.Equal(1, saved.Rows.Count);
            // Read as a table: Mono's JavaScriptSerializer can't fill LogPageSetting's collections.
            Dictionary<string, object> lps = new ComMethods().ScriptDeserialize<Dictionary<string, object>>(Convert.ToString(saved.Rows[0]["value"]));
            Assert.Equal("maya 2016", lps["Version"]);
            Assert.Equal("5", lps["cpu"]);
            Assert.Equal(new[] { "persp" }, ((ArrayList)lps["Scene"]).Cast<string>());
            // masterLayer was already rendered and layer2 is the one just ticked, so both layers
            // are kept.
            Assert.Equal(new[] { "masterLayer", "layer2" }, ((ArrayList)lps["Layer"]).Cast<string>());
            Assert.Equal(new[] { "mtoa 1.2.4.0" }, ((ArrayList)lps["PlugIn"]).Cast<string>());
            Assert.Equal("1", ((IDictionary)lps["Frame"])["Begin"]);
            Assert.Equal("100", ((IDictionary)lps["Frame"])["End"]);

            // The upload row of the zip carries the settings that the render reads back.
            bu.SubmitTask(fm);
            // The settings are read back under the zip's name, which comes from the zippath that
            // StartAnalysis set.
            Assert.Equal("1*100*1", bu.DbReadSettings("shot.zip", begin).frameRange);
        }

        [Fact]
        public void AnalysisWithoutSettingsLeavesTheTaskSettingsAsTheyWere()
        {
            TestDb.NewUser();
            Hashtable ht;
            string begin = StartAnalysis(@"D:\scenes\shot.ma", "0", out ht);
            new ApplicationM().Insert("shot.ma", "", MayaApplications, ref begin);
            ScenariosAnalysisM sm = new ScenariosAnalysisM();
            // A value set before the read, to show it is kept when there is no settings row.
            sm.TackSetting.VersionCurrent = "maya 2014";

            // SelectDbLog fills and returns the model it was given rather than a new one.
            Assert.Same(sm, bu.SelectDbLog("shot.ma", sm, begin));
            // The version stays as set, and the empty frame and resolution show only their
            // separators.
            Assert.Equal(new[] { "maya 2014", "-/", "*" }, Shown(sm));
        }

        [Fact]
        public void PreRenderFramesAreFirstMiddleAndLastOfTheRange()
        {
            // Ranges are "begin*end*step". A range with begin equal to end gives that single
            // frame.
            Assert.Equal(new[] { "10" }, bu.FrameRange("10*10*1"));
            // Two adjacent frames give both, with no middle frame.
            Assert.Equal(new[] { "10", "11" }, bu.FrameRange("10*11*1"));
            // The middle frame lies in the range (fails: FrameRange leaving
            // begin out of it and gives 5).
            Assert.Equal(new[] { "10", "15", "20" }, bu.FrameRange("10*20*1"));
        }

        [Fact]
        public void OnlyMayaAndMaxScenesAreAnalysed()
        {
            // 0 means a Maya scene (.ma or .mb in any case), 1 means 3ds Max (.max or .3dx), and
            // -1 means neither.
            Assert.Equal(new[] { 0, 0, 1, 1, -1 }, new[] { "a.ma", @"C:\s\A.MB", "a.Max", "a.3dx", "a.zip" }.Select(bu.FileExtension));

            TestDb.NewUser();
            Hashtable ht = new Hashtable();
            ht["filepath"] = Path.Combine(dir, "notes.txt");
            ht["fileName"] = "notes.txt";
            ht["type"] = "0";
            // A text file is not analysed. No analysis is left marked as running and no file row
            // is added.
            bu.Threadrun(ht);
            Assert.False(ComMethods.ExistAnalysis);
            Assert.Empty(new ScenariosAnalysisFileM().Select("1", 10));
        }

        [Fact]
        public void ZipStepPacksTheWorkFolderThatTheUploadTakes()
        {
            TestDb.NewUser();
            Hashtable ht;
            string begin = StartAnalysis(@"D:\scenes\shot.ma", "0", out ht);
            string outdir = (string)ht["outfile"];
            // The work folder holds a scene and a texture in a subfolder, so the zip has to
            // include subfolders.
            Directory.CreateDirectory(Path.Combine(outdir, "tex"));
            File.WriteAllText(Path.Combine(outdir, "shot.ma"), "//Maya ASCII 2016 scene");
            File.WriteAllText(Path.Combine(outdir, "tex", "wood.jpg"), "jpg");
            FileM fm = new ScenariosAnalysisFileM().Select("shot.ma", begin);

            // zipFile (Views/ScenariosAnalysis.xaml.cs): makes the zip's folder and runs the packer.
            Directory.CreateDirectory(Path.GetDirectoryName(fm.path));
            // Started the way the client starts the packer: the zip path first, then the folder to
            // pack.
            ProcessStartInfo zip = new ProcessStartInfo(AppDomain.CurrentDomain.BaseDirectory + constValue.pypath + constValue.pyzipexe, "\"" + fm.path + "\" \"" + fm.suopath + "\"");
            zip.UseShellExecute = false;
            zip.RedirectStandardOutput = true;
            using (Process p = Process.Start(zip))
            {
                // Standard output is read to its end before the wait, so the packer cannot block
                // on a full pipe.
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
            }
            // SubmitTask adds the upload row for the zip.
            bu.SubmitTask(fm);

            // The upload row is found by the zip's file name together with the analysis begin
            // value.
            UploadM up = new UploadM { name = Path.GetFileName(fm.path), fxbegin = fm.begin }.SelectCurrent();
            Assert.Equal(fm.path, up.path);
            using (ZipFile packed = new ZipFile(up.path))
            {
                // Sorted because entry order is not under test. Entries in subfolders use '/' in
                // their names.
                Assert.Equal(new[] { "shot.ma", "tex/wood.jpg" }, packed.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n));
            }
        }

        [Fact]
        public void SoftwarePathsAreFoundInTheRegistry()
        {
            RegistryKey hklm = Registry.LocalMachine;
            // What the test adds is removed afterwards, all of Autodesk when it was not there.
            string[] added = hklm.OpenSubKey(@"SOFTWARE\Autodesk") == null ? new[] { @"SOFTWARE\Autodesk" } : new[] { @"SOFTWARE\Autodesk\Maya\2016", @"SOFTWARE\Autodesk\3dsMax\16.0" };
            // Mono's registry keeps key names in lower case, where Windows lists the 3ds Max key
            // as "MAX-1:409"; an empty folder of that name in Mono's store lists it so.
            string maxName = Type.GetType("Mono.Runtime") == null ? null : Path.Combine(
                Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") ?? Path.Combine(Path.GetDirectoryName(RuntimeEnvironment.SystemConfigurationFile), "..", "registry"),
                "LocalMachine", "software", "autodesk", "3dsmax", "16.0", "MAX-1:409");
            // The finally block removes what this test added, even when an assertion fails.
            try
            {
                using (RegistryKey maya = hklm.CreateSubKey(@"SOFTWARE\Autodesk\Maya\2016\Setup\InstallPath"))
                {
                    maya.SetValue("MAYA_INSTALL_LOCATION", @"C:\Program Files\Autodesk\Maya2016\");
                }
                using (RegistryKey max = hklm.CreateSubKey(@"SOFTWARE\Autodesk\3dsMax\16.0\MAX-1:409"))
                {
                    max.SetValue("Installdir", @"C:\Program Files\Autodesk\3ds Max 2014\");
                }
                if (maxName != null)
                {
                    Directory.CreateDirectory(maxName);
                }

                // Fills the shared SoftwareSetting list in constValue.globalSetting from the keys
                // added above.
                ComMethods.RegistryKeyReadMaya();
                // A second reading finds the same two, not two more.
                ComMethods.RegistryKeyReadMaya();

                // Each entry is type, name, version and executable. The Maya path is the install
                // location plus bin\mayabatch.exe, and the 3ds Max path is Installdir plus
                // 3dsmax.exe.
                Assert.Equal(new[]
                {
                    @"0 maya2016 2016 C:\Program Files\Autodesk\Maya2016\bin\mayabatch.exe",
                    @"1 3dmax2014 2014 C:\Program Files\Autodesk\3ds Max 2014\3dsmax.exe",
                }, constValue.globalSetting.SoftwareSetting.Select(s => s.appType + " " + s.name + " " + s.app + " " + s.path));
            }
            finally
            {
                if (maxName != null && Directory.Exists(maxName))
                {
                    Directory.Delete(maxName);
                }
                foreach (string key in added)
                {
                    // The false argument makes a key that is already gone not throw.
                    hklm.DeleteSubKeyTree(key, false);
                }
                // The list is static, so it is emptied here so later tests do not see these
                // entries.
                constValue.globalSetting.SoftwareSetting.Clear();
            }
        }

        [Fact]
        public void PluginSettingsAndContentAreKeptForTheMayaAnalysis()
        {
            TestDb.NewUser();
            // Creates the settings table, since the fresh user's database has none yet.
            new SysSetting().CreateTable();
            string isUpdate = "unset";
            // Before any save, the Maya content includes vrayformaya and isUpdate is set to "".
            Assert.Contains("\"vrayformaya\"", new SysSetting().GetPluginContent("maya", ref isUpdate));
            Assert.Equal("", isUpdate);

            // The plugin page saves the server choice and its content (PluginSetting.SaveSetting).
            SysSetting settings = new SysSetting();
            settings.UserSetting.pluginSelect = "maya";
            // Stored as JSON under the fixed user key.
            new SysSetting().Insert(constValue.userKey, new ComMethods().ScriptSerialize(settings));
            string content = "{\"maya\":{\"yeti\":[{\"version\":\"2.0.17\",\"appVersion\":\"2016 x64\",\"env\":[{\"YETI_HOME\":\"//plugins/yeti\"}]}]}}";
            Assert.True(new SysSetting().UpdatePluginContent("maya", content));
            settings.UserSetting.username = "artist";
            // A second Insert under the same key. The single row expected below shows that it
            // replaces the first.
            new SysSetting().Insert(constValue.userKey, new ComMethods().ScriptSerialize(settings));

            // The login reads them back (Login.ReadSetting / LoadUser).
            System.Data.DataTable dt = new SysSetting().Select(constValue.userKey);
            Assert.Equal(1, dt.Rows.Count);
            // Read as a table: Mono's JavaScriptSerializer can't fill SysSetting's collection.
            IDictionary saved = (IDictionary)new ComMethods().ScriptDeserialize<Dictionary<string, object>>(Convert.ToString(dt.Rows[0]["Value"]))["UserSetting"];
            Assert.Equal("maya", saved["pluginSelect"]);
            Assert.Equal("artist", saved["username"]);
            Assert.Equal(content, new SysSetting().GetPluginContent((string)saved["pluginSelect"], ref isUpdate));
            // Once saved content exists, isUpdate comes back non-empty.
            Assert.NotEqual("", isUpdate);

            // Content of a type without a row is not kept.
            new SysSetting().UpdatePluginContent("3dsmax", content);
            string none = "unset";
            Assert.Equal("", new SysSetting().GetPluginContent("3dsmax", ref none));
            // With no row for the type, the content is empty and isUpdate keeps the value it was
            // given.
            Assert.Equal("unset", none);
        }
    }
}
