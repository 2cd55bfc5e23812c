using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using model;
using model.TaskModel;
using Newtonsoft.Json;
using RenderClient.Module;
using RenderFarmServer;
using Xunit;

namespace RenderClient.Tests
{
    /// <summary>
    /// The farm stand-in on a free port of 127.0.0.1, with constValue pointed at it as App sets it
    /// from Config.ini. Jobs render for 3 seconds.
    /// </summary>
    public class FarmFixture : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "farm-" + Guid.NewGuid().ToString("N"));

        public FarmFixture()
        {
            Server = new FarmServer(0, Path.Combine(root, "farm"), 3);
            Server.Start();
            constValue.DedLine = Server.BaseUrl + "api.php/qrender/";
            constValue.uploadFile = "storage/upload";
            constValue.jsonFile = "scenarioanalysis/plugininfos";
            constValue.TempPath = Path.Combine(root, "TempPath");
            constValue.DownloadPath = Path.Combine(root, "DownloadPath");
            Directory.CreateDirectory(Path.Combine(constValue.TempPath, "Upload"));
            Directory.CreateDirectory(Path.Combine(constValue.TempPath, "Download"));
            Directory.CreateDirectory(constValue.DownloadPath);
        }

        public FarmServer Server { get; private set; }

        public void Dispose()
        {
            Server.Stop();
            Directory.Delete(root, true);
        }
    }

    /// <summary>
    /// The farm jobs through the app's own classes, as far as they run without WPF.
    /// </summary>
    public class FarmJobsTests : IClassFixture<FarmFixture>
    {
        private const string Zone = "STORAGE_WUXI";

        /// <summary>
        /// ThreadCurrent's constructor starts the upload thread, whose UpLoadFile names WPF's
        /// MessageBox; the chunk sender it calls is reached on an instance made without it.
        /// </summary>
        private static readonly MethodInfo UploadTornado = typeof(ThreadCurrent).GetMethod("Upload_Tornado", BindingFlags.NonPublic | BindingFlags.Instance);

        private readonly FarmServer farm;
        private readonly Billing bill = new Billing();
        private readonly TaskManageBu tmb = new TaskManageBu();

        public FarmJobsTests(FarmFixture fixture)
        {
            farm = fixture.Server;
        }

        [Fact]
        public void LogInGetsATokenThatChecksAndARefusedLogInLeavesNone()
        {
            string user = LogIn();
            Assert.False(string.IsNullOrEmpty(UserMcs.token));
            Assert.Equal(user, UserMcs.userId);
            Assert.Equal(user, constValue.usrm.LIST.People.id);
            Assert.True(bill.CheckToken());

            // Login.UserLogin reads an empty token as a refused login.
            UserMcs.userId = "u" + Guid.NewGuid().ToString("N");
            UserMcs.pwd = "";
            bill.CreateToken();
            Assert.True(string.IsNullOrEmpty(UserMcs.token));
            Assert.False(bill.CheckToken());
        }

        [Fact]
        public void RenderIsRefusedWhileUnpaidAndSentOnceTheUserHasABalance()
        {
            string user = LogIn();
            UploadM wm = Scene(3);
            Upload(wm);

            Assert.Equal(constValue.Pmanager.NoBalance, tmb.PostTask(wm));
            Assert.Null(tmb.GetTaskDataByPageIndex(user, "", "", Zone));
            // The local record stays, so the submit can be retried.
            Assert.Equal(1, FileRow(wm).Rows.Count);

            farm.GiveBalance(user, 10);
            wm.prTop = "1";
            wm.pr = "3";
            Assert.Equal(constValue.PostTaskRequest, tmb.PostPrTask(wm));
            string frames = new HttpRequest().GetQueryList(constValue.DedLine + "/qtask/prerendercameraframes/file_uid/" + FileRow(wm).Rows[0]["uploadfilename"], RestSharp.Method.GET, "", UserMcs.token, UserMcs.userId);
            Assert.Contains("\"frames\":\"1,3\"", frames);

            // Without the settings WCkjg stores, nothing is sent and the record stays.
            LogPageSetting lps = new LogPageSetting();
            lps.AddParameter("@filename", "unsaved.zip");
            lps.ExecuteNonQuery("UPDATE LogPageSetting SET filename = @filename");
            Assert.Equal("", tmb.PostTask(wm));
            Assert.Equal("", tmb.PostPrTask(wm));
            Assert.Equal(1, FileRow(wm).Rows.Count);
            lps.AddParameter("@filename", "shot.zip");
            lps.ExecuteNonQuery("UPDATE LogPageSetting SET filename = @filename");

            Assert.Equal(constValue.PostTaskRequest, tmb.PostTask(wm));
            List<TaskDataModel> jobs = Jobs(user);
            Assert.Equal(2, jobs.Count);
            Assert.All(jobs, j => Assert.Equal("QTASK_STATUS_RENDERING", j.status));
            Assert.Equal(0, FileRow(wm).Rows.Count);
        }

        [Fact]
        public void RenderClustersAreReadIntoRenderNodeModels()
        {
            LogIn();
            List<RenderNodeModel> nodes = ComMethods.JsonDeserializeMethod<RenderNodeModel>(bill.GetRenderNode(""));
            Assert.Equal(new[] { "STORAGE_WUXI", "STORAGE_BEIJING", "STORAGE_GUANGZHOU" }, nodes.Select(n => n.tag));
            Assert.Equal("无锡", nodes[0].title);
        }

        [Fact]
        public void AJobIsSuspendedResumedAcceleratedStoppedAndDeleted()
        {
            string user = Submitted(true);
            string uid = Jobs(user).Single().uid;

            Assert.NotNull(tmb.SuspendTask(uid));
            Assert.Equal("QTASK_STATUS_SUSPENDED", Jobs(user).Single().status);
            farm.GiveBalance(user, 0);
            Assert.Equal(constValue.Pmanager.NoBalance, tmb.ResumeTask(uid));
            farm.GiveBalance(user, 10);
            Assert.NotNull(tmb.ResumeTask(uid));
            Assert.NotNull(tmb.AccelerateTask(uid));
            Assert.NotNull(tmb.StopTask(uid));
            Assert.Equal("QTASK_STATUS_STOPED", Jobs(user).Single().status);
            // A stopped job is neither resumed nor stopped again.
            Assert.Null(tmb.ResumeTask(uid));
            Assert.Null(tmb.StopTask(uid));

            Assert.NotNull(tmb.DeleteTask(uid));
            Assert.Null(tmb.GetTaskDataByPageIndex(user, "", "", Zone));
        }

        [Fact]
        public void UploadedChunksJoinIntoTheSameFileAndARefusedChunkOrUploadIsAnError()
        {
            string user = LogIn();
            UploadM wm = Scene(3, 5000);
            Ef ef = StartUpload(wm);
            FileInfo[] chunks = Split(ef);
            Assert.Equal(5, chunks.Length);
            foreach (FileInfo chunk in chunks)
            {
                Assert.Equal("ok", SendChunk(ef, chunk, chunks.Length));
            }
            Assert.Equal("ok", Finish(ef));
            Assert.Equal(File.ReadAllBytes(wm.path), File.ReadAllBytes(Path.Combine(farm.Folder, "upload", ef.serverSavePath, wm.name)));
            Assert.Equal("5", Convert.ToString(FileRow(wm).Rows[0]["curentline"]));

            // A chunk of an upload the server did not hand out: err, and the resume cursor stays.
            ef.serverSavePath = Guid.NewGuid().ToString("N");
            Assert.Equal(constValue.err, SendChunk(ef, chunks[0], chunks.Length));
            Assert.Equal("5", Convert.ToString(FileRow(wm).Rows[0]["curentline"]));

            // ComMethods.UpLoadFile when the farm refuses the upload path (an expired token): an
            // error, and the record is not left uploading ("1").
            farm.ExpireToken(user);
            Assert.Throws<Exception>(() => new ComMethods().UpLoadFile(wm, 1));
            Assert.Equal("0", Convert.ToString(FileRow(wm).Rows[0]["start"]));
        }

        [Fact]
        public void ResultPartsJoinIntoTheJobsArchiveAndAFailedPartStopsTheDownload()
        {
            string user = Submitted(true);
            TaskDataModel job = null;
            for (int i = 0; i < 100 && (job == null || job.status != "QTASK_STATUS_COMPLETED"); i++)
            {
                Thread.Sleep(100);
                job = Jobs(user).Single();
            }
            Assert.Equal("QTASK_STATUS_COMPLETED", job.status);

            ResultFileUrl result = new ResultDownLoadBu().GetResultFileUrl(UserMcs.userId, job.uid);
            Assert.Equal("shot.zip", result.name);
            // ResultDownLoad decodes the url; DownThreadCurrent.Threadrun takes it apart and has
            // the server cut the archive into parts.
            string url = WebUtility.UrlDecode(result.url);
            string ipadd = url.Substring(0, url.IndexOf('/', 7) + 1);
            string[] segments = url.Split('/').Where(a => !string.IsNullOrEmpty(a)).ToArray();
            string taskId = segments[segments.Length - 2];
            string purl = url.Remove(0, url.IndexOf("output") + 7);
            NameValueCollection form = new NameValueCollection
            {
                { "userId", constValue.usrm.LIST.People.id },
                { "zipFileFrom", purl.Remove(0, purl.IndexOf("/") + 1) },
                { "zipFileTo", taskId + constValue.downSplit2 }
            };
            string[] reply = new HttpRequest().PostMessage(ipadd + "downfile", form).Split(':');
            ResultFileM rf = new ResultFileM { job_id = job.uid, filename = result.name, dpath = constValue.DownloadPath + "\\shot.zip.tmp", begin = DateTime.Now.ToString(), lenFile = reply[1] };
            rf.DownloadTask(rf);

            int parts = Convert.ToInt32(rf.SelectDownloadTask(rf.job_id, rf.begin).Rows[0]["lenFile"]);
            Assert.True(parts > 1);
            for (int i = 1; i <= parts; i++)
            {
                Assert.True(FetchPart(rf, ipadd, taskId, i));
            }
            byte[] joined = new DirectoryInfo(constValue.TempPath + "\\Download\\" + taskId).GetFiles().OrderBy(f => f.Name).SelectMany(f => File.ReadAllBytes(f.FullName)).ToArray();
            Assert.Equal(File.ReadAllBytes(Path.Combine(farm.Folder, "output", job.uid, "shot.zip")), joined);

            // A part the server does not have: the download stops at the last part saved.
            Assert.False(FetchPart(rf, ipadd, taskId, parts + 1));
            System.Data.DataTable row = rf.SelectDownloadTask(rf.job_id, rf.begin);
            Assert.Equal("0", Convert.ToString(row.Rows[0]["start"]));
            Assert.Equal(parts.ToString(), Convert.ToString(row.Rows[0]["currentfile"]));
        }

        [Fact]
        public void AFailedJobShowsItsErrorLogAndTheJobListIsExported()
        {
            // The scene never reached the server, so the job fails.
            string user = Submitted(false);
            TaskDataModel job = Jobs(user).Single();
            Assert.Equal("QTASK_STATUS_FAILED", job.status);

            // as ErrorLogInfo asks for it
            string content = new HttpRequest().GetQueryList(constValue.DedLine + "qtask/errorInfo/", RestSharp.Method.GET, "jobid/" + job.r_jobid, UserMcs.token, UserMcs.userId);
            Assert.Contains(JsonConvert.DeserializeObject<List<string>>(content), e => e.Contains("not uploaded"));

            // as ResultDownLoad.btnExport_Click fetches it
            string url = bill.GetDownLoadExcel(user, UserMcs.token, Zone);
            byte[] csv = new RestSharp.RestClient(url).Execute(new RestSharp.RestRequest(RestSharp.Method.GET)).RawBytes;
            Assert.Contains("\"" + job.r_jobid + "\",\"" + job.taskname + "\"", Encoding.UTF8.GetString(csv));
            // A zone without jobs has nothing to export.
            Assert.Equal("is empty", bill.GetDownLoadExcel(user, UserMcs.token, "STORAGE_BEIJING"));
        }

        [Fact]
        public void AnExpiredTokenIsRenewedOnceAndTheCallStillAnswers()
        {
            string user = Submitted(false);

            string old = UserMcs.token;
            farm.ExpireToken(user);
            Assert.Single(tmb.GetTaskDataByPageIndex(user, "", "", Zone).TaskDataModel);
            Assert.NotEqual(old, UserMcs.token);

            old = UserMcs.token;
            farm.ExpireToken(user);
            Assert.Equal("10", bill.GetByUserId().data.balance);
            Assert.NotEqual(old, UserMcs.token);
            Assert.True(bill.CheckToken());
        }

        /// <summary>
        /// 登录 as Login.UserLogin: a new user with its database, a token, GetUserInfo.
        /// </summary>
        private string LogIn()
        {
            string user = TestDb.NewUser();
            UserMcs.userId = user;
            UserMcs.pwd = "secret";
            bill.CreateToken();
            bill.GetUserInfo();
            return user;
        }

        /// <summary>
        /// A logged-in user with a balance and one render job of a scene whose upload was made or
        /// only started.
        /// </summary>
        private string Submitted(bool uploaded)
        {
            string user = LogIn();
            farm.GiveBalance(user, 10);
            UploadM wm = Scene(20);
            if (uploaded)
            {
                Upload(wm);
            }
            else
            {
                StartUpload(wm);
            }
            Assert.Equal(constValue.PostTaskRequest, tmb.PostTask(wm));
            return user;
        }

        private List<TaskDataModel> Jobs(string user)
        {
            return tmb.GetTaskDataByPageIndex(user, "", "", Zone).TaskDataModel.ToList();
        }

        private static System.Data.DataTable FileRow(UploadM wm)
        {
            return new FileModel { Filename = wm.name, fxbegin = wm.fxbegin }.SelectAllCol();
        }

        /// <summary>
        /// An analysed Maya scene as the analysis leaves it: shot.zip under TempPath\Upload, its
        /// file row (AnalysisM.SubmitTask) and the task settings of WCkjg (LogPageSetting).
        /// </summary>
        private static UploadM Scene(int lastFrame, int size = 100)
        {
            string zip = constValue.TempPath + "\\Upload\\" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + constValue.zipdic + "\\shot.zip";
            Directory.CreateDirectory(Path.GetDirectoryName(zip));
            byte[] data = new byte[size];
            new Random(size).NextBytes(data);
            File.WriteAllBytes(zip, data);
            FileM fm = new FileM { path = zip, begin = DateTime.Now.ToString(), fxfile = "/scenes/shot.mb", type = "0", settings = "{\"frameRange\":\"1*" + lastFrame + "*1\"}", zonetag = Zone, nodetag = Zone, isskip = "0" };
            new AnalysisM().SubmitTask(fm);
            // WCkjg stores them with LogPageSetting.Insert, lists included. Mono's JavaScriptSerializer
            // cannot read an ObservableCollection back ("Deserializing list type … not supported"),
            // so the row leaves PlugIn, Scene and Layer out and ConvertSendMessage reads them empty.
            LogPageSetting lps = new LogPageSetting();
            lps.AddParameter("@filename", "shot.zip");
            lps.AddParameter("@begin", fm.begin);
            lps.AddParameter("@value", "{\"cpu\":\"5\",\"Version\":\"maya 2016\",\"renderer\":\"vray\",\"With\":\"640\",\"Hight\":\"480\",\"Frame\":{\"Begin\":\"1\",\"End\":\"" + lastFrame + "\",\"FrameSpace\":\"1\"}}");
            lps.ExecuteNonQuery("INSERT INTO LogPageSetting(begin,filename,value) VALUES (@begin,@filename,@value)");
            return new UploadM { name = "shot.zip", fxbegin = fm.begin }.SelectCurrent();
        }

        /// <summary>
        /// The start of ComMethods.UpLoadFile: the server's upload id kept as uploadfilename, and
        /// the Ef it hands to the upload thread.
        /// </summary>
        private static Ef StartUpload(UploadM wm)
        {
            Hashtable path = new ComMethods().uploadFilePath(wm);
            new FileModel().UpdateUploadFileName(Convert.ToString(path["projectid"]), wm);
            Ef ef = new Ef();
            ef.address = path["url"] + "/file";
            ef.fileNamePath = wm.path;
            ef.saveName = wm.name;
            ef.splitSavePath = wm.path.Substring(0, wm.path.Length - wm.name.Length - 1) + "\\" + "o";
            ef.serverSavePath = Convert.ToString(path["projectid"]);
            ef.PostMessage = path["url"].ToString();
            ef.fxbegin = wm.fxbegin;
            return ef;
        }

        /// <summary>
        /// The whole upload as the thread makes it.
        /// </summary>
        private static void Upload(UploadM wm)
        {
            Ef ef = StartUpload(wm);
            FileInfo[] chunks = Split(ef);
            foreach (FileInfo chunk in chunks)
            {
                Assert.Equal("ok", SendChunk(ef, chunk, chunks.Length));
            }
            Assert.Equal("ok", Finish(ef));
        }

        /// <summary>
        /// Cuts the file as ThreadCurrent.UpLoadFile does, into 0000000001.zip, 0000000002.zip…,
        /// with chunks of 1 KiB instead of constValue.filesize KiB; in name order, as Windows lists them.
        /// </summary>
        private static FileInfo[] Split(Ef ef)
        {
            byte[] data = File.ReadAllBytes(ef.fileNamePath);
            Directory.CreateDirectory(ef.splitSavePath);
            for (int i = 0; i * 1024 < data.Length; i++)
            {
                File.WriteAllBytes(ef.splitSavePath + "\\" + (i + 1).ToString().PadLeft(constValue.PadLeftFile, '0') + Path.GetExtension(ef.fileNamePath), data.Skip(i * 1024).Take(1024).ToArray());
            }
            return new DirectoryInfo(ef.splitSavePath).GetFiles().OrderBy(f => f.Name).ToArray();
        }

        private static string SendChunk(Ef ef, FileInfo chunk, int count)
        {
            object thread = FormatterServices.GetUninitializedObject(typeof(ThreadCurrent));
            return (string)UploadTornado.Invoke(thread, new object[] { ef, ef.address, chunk.FullName, chunk.Name, count });
        }

        /// <summary>
        /// The finish that UpLoadFile posts after the last chunk.
        /// </summary>
        private static string Finish(Ef ef)
        {
            NameValueCollection form = new NameValueCollection();
            form.Add("serverSavePath", ef.serverSavePath);
            form.Add("fileName", ef.saveName);
            form.Add("userId", constValue.usrm.LIST.People.id);
            return new HttpRequest().NewPostMessage(ef.PostMessage, form);
        }

        /// <summary>
        /// One part fetched and recorded as Threadrun's loop does it; a failure marks the download
        /// paused ("0"), where Threadrun then shows its message.
        /// </summary>
        private static bool FetchPart(ResultFileM rf, string ipadd, string taskId, int part)
        {
            try
            {
                HttpWebRequest r = (HttpWebRequest)WebRequest.Create(ipadd + "output/" + taskId + constValue.downSplitf + "/" + part + ".gz");
                string dp = constValue.TempPath + "\\Download\\" + taskId;
                Directory.CreateDirectory(dp);
                using (HttpWebResponse hr = (HttpWebResponse)r.GetResponse())
                using (Stream stream = hr.GetResponseStream())
                using (FileStream file = new FileStream(dp + "\\" + part.ToString().PadLeft(constValue.PadLeftFile, '0') + ".gz", FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    stream.CopyTo(file);
                }
                rf.curentline = part.ToString();
                rf.CurrentTask(rf, "1");
                return true;
            }
            catch (Exception)
            {
                rf.UpdateStart(rf, "0");
                return false;
            }
        }
    }
}
