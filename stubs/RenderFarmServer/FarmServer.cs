// A stand-in for the render farm's servers, which cannot be had here: the DedLine API, its
// upload and download hosts, the update files and the two analysis scripts (jobs.md §B). It
// answers the calls that RenderClient's jobs make, keeps its state in memory and its files in a
// folder of its own, and listens on 127.0.0.1 only.
// What it does: hands out tokens, keeps uploaded chunks and joins them, keeps each file's render
// configuration, makes jobs that "render" for a set time and then complete, builds each result
// as a zip with one small text file per frame it was asked for, cuts that zip into parts for the
// download protocol, exports the job list as a CSV file, and serves the update files for a
// version it is given. A token that a test expired (ExpireToken) is refused as the farm refuses
// an expired one: HTTP 401 with the body {}. A chunk for an upload it did not hand out is refused.
// What it does not do: render, check other tokens or passwords, bill (every user is unpaid until
// a test calls GiveBalance), or serve the real analysis scripts (they are encrypted; any bytes
// stand for them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

namespace RenderFarmServer
{
    /// <summary>
    /// The farm stand-in. new FarmServer(port, folder, renderSeconds), Start(), Stop().
    /// </summary>
    public class FarmServer
    {
        /// <summary>
        /// Size of one download part (downSplit/&lt;n&gt;.gz)
        /// </summary>
        private const int PartSize = 1024;

        /// <summary>
        /// The version the client ships with (CheckUpdateAppVersion writes it when it has none)
        /// </summary>
        private const string ShippedVersion = "1.0.0.1";

        /// <summary>
        /// Plugin table: application, version as the farm names it, plugin, plugin version
        /// </summary>
        private static readonly string[][] Plugins =
        {
            new[] { "maya", "2016 x64", "vrayformaya", "3.10.01" },
            new[] { "maya", "2016 x64", "mtoa", "1.2.7.3" },
            new[] { "maya", "2017 x64", "vrayformaya", "3.52.03" },
            new[] { "maya", "2018 x64", "vrayformaya", "3.60.04" },
            new[] { "maya", "2018 x64", "mtoa", "3.0.0" },
            new[] { "3dsMax", "2014 x64", "vray", "3.00.08" },
            new[] { "3dsMax", "2016 x64", "vray", "3.40.01" },
            new[] { "3dsMax", "2016 x64", "corona", "1.5" },
            new[] { "3dsMax", "2018 x64", "vray", "3.60.03" }
        };

        /// <summary>
        /// Render clusters of node/nodelist
        /// </summary>
        private static readonly string[][] Nodes =
        {
            new[] { "无锡", "STORAGE_WUXI" },
            new[] { "北京", "STORAGE_BEIJING" },
            new[] { "广州", "STORAGE_GUANGZHOU" }
        };

        private readonly HttpListener listener = new HttpListener();
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();
        private readonly object sync = new object();
        private readonly double renderSeconds;
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private readonly HashSet<string> expired = new HashSet<string>();
        private readonly HashSet<string> uploads = new HashSet<string>();
        private readonly Dictionary<string, double> balances = new Dictionary<string, double>();
        private readonly Dictionary<string, Dictionary<string, object>> configs = new Dictionary<string, Dictionary<string, object>>();
        private readonly List<Job> jobs = new List<Job>();
        private int nextJobId = 1000;

        /// <summary>
        /// Port 0 picks a free port.
        /// </summary>
        public FarmServer(int port, string folder, double renderSeconds)
        {
            if (port == 0)
            {
                TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
            }
            Port = port;
            Folder = Path.GetFullPath(folder);
            this.renderSeconds = renderSeconds;
        }

        /// <summary>
        /// The port it listens on
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// The folder of its files (upload, output, export)
        /// </summary>
        public string Folder { get; private set; }

        /// <summary>
        /// http://127.0.0.1:&lt;port&gt;/, the base of every address it hands out
        /// </summary>
        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        /// <summary>
        /// The version the update files offer. Null offers the shipped version, so there is no update.
        /// </summary>
        public string UpdateVersion { get; set; }

        public void Start()
        {
            Directory.CreateDirectory(Folder);
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        /// <summary>
        /// Gives a user a balance. The only way to one: no argument, setting or request does it.
        /// </summary>
        public void GiveBalance(string user, double cash)
        {
            lock (sync)
            {
                balances[user] = cash;
            }
        }

        /// <summary>
        /// Expires the user's token: requests that carry it get 401 until the user fetches a new one.
        /// </summary>
        public void ExpireToken(string user)
        {
            lock (sync)
            {
                string token;
                if (tokens.TryGetValue(user, out token))
                {
                    expired.Add(token);
                    tokens.Remove(user);
                }
            }
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            Reply reply;
            try
            {
                byte[] body;
                using (MemoryStream ms = new MemoryStream())
                {
                    ctx.Request.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                // "//" counts as "/" before the endpoint; after it an empty segment is an empty value.
                string[] raw = ctx.Request.RawUrl.Split('?')[0].Split('/').Select(Uri.UnescapeDataString).ToArray();
                lock (sync)
                {
                    Refresh();
                    reply = Route(raw, ctx.Request, body);
                }
            }
            catch (Exception e)
            {
                reply = Text(e.Message);
                reply.Code = 500;
            }
            Console.WriteLine("{0} {1} -> {2}", ctx.Request.HttpMethod, ctx.Request.RawUrl, reply.Code);
            try
            {
                ctx.Response.StatusCode = reply.Code;
                ctx.Response.ContentType = reply.Type;
                ctx.Response.ContentLength64 = reply.Data.Length;
                ctx.Response.OutputStream.Write(reply.Data, 0, reply.Data.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
                // the caller went away
            }
        }

        private Reply Route(string[] raw, HttpListenerRequest req, byte[] body)
        {
            string[] s = raw.Where(x => x != "").ToArray();
            if (s.Length > 2 && s[0] == "api.php" && s[1] == "qrender")
            {
                string name = s[2] == "checkToken" || s.Length < 4 ? s[2] : s[2] + "/" + s[3];
                // Path arguments: key/value pairs after the endpoint, e.g. /username/u/node_tag/z
                int used = 2 + name.Split('/').Length, i = 0;
                for (int seen = 0; seen < used; i++)
                {
                    if (raw[i] != "") seen++;
                }
                while (i < raw.Length && raw[i] == "") i++;
                Dictionary<string, string> args = new Dictionary<string, string>();
                for (; i + 1 < raw.Length; i += 2)
                {
                    args[raw[i]] = raw[i + 1];
                }
                if (expired.Contains(req.Headers["token"] ?? ""))
                {
                    Reply refused = Text("{}", "application/json");
                    refused.Code = 401;
                    return refused;
                }
                return Api(name, args, req.Headers["userid"], body);
            }

            string path = string.Join("/", s);
            switch (path)
            {
                case "upload/file":
                    return SaveChunk(req, body);
                case "upload":
                    return JoinChunks(ReadForm(req, body));
                case "upload/dirDelete":
                    string dir = Path.Combine(Folder, "upload", ReadForm(req, body)["src"]);
                    if (Directory.Exists(dir)) Directory.Delete(dir, true);
                    return Text("ok");
                case "downfile":
                    return SplitResult(ReadForm(req, body));
                case "script/getFiles.mel":
                case "script/analize.ms":
                    return Text("-- RenderFarmServer stand-in for the farm's encrypted analysis script " + s[1] + "; the real one cannot be had here.", "application/octet-stream");
                case "UpdateApp/Version.txt":
                    return Text(UpdateVersion ?? ShippedVersion);
            }
            if (s.Length == 3 && s[0] == "UpdateApp" && s[1] == UpdateVersion)
            {
                if (s[2] == "update.xml") return UpdateXml();
                if (s[2] == "update.zip") return UpdateZip();
            }
            if (s.Length > 1 && (s[0] == "output" || s[0] == "export") && File.Exists(Path.Combine(Folder, Path.Combine(s))))
            {
                return new Reply { Type = "application/octet-stream", Data = File.ReadAllBytes(Path.Combine(Folder, Path.Combine(s))) };
            }
            return NotFound("no such file or call: " + path);
        }

        private Reply Api(string name, Dictionary<string, string> args, string user, byte[] body)
        {
            Dictionary<string, object> b = ReadJson(body);
            Job job;
            switch (name)
            {
                case "auth/getToken":
                    string userName = Str(b, "username");
                    if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(Str(b, "password")))
                    {
                        return Json(new { notification = "username or password is empty" });
                    }
                    tokens[userName] = Guid.NewGuid().ToString("N");
                    return Json(new { token = tokens[userName], username = userName });
                case "checkToken":
                    return Text(tokens.ContainsKey(Str(b, "username") ?? "") ? "valid" : "invalid token");
                case "user/getMoney":
                    return Json(new { cash = Balance(user), virtualMoney = 0 });
                case "node/nodelist":
                    return Json(Nodes.Select(n => new { title = n[0], tag = n[1] }));
                case "scenarioanalysis/plugininfos":
                    return PluginInfos();
                case "storage/upload":
                    string id = Guid.NewGuid().ToString("N");
                    uploads.Add(id);
                    return Json(new { url = BaseUrl + "upload", projectid = id, path = id });
                case "scenarioanalysis/configex":
                    configs[Str(b, "fileid") ?? ""] = b;
                    return Json(new { notification = "OK" });
                case "qtask/sumbit":
                    return Submit(b, user);
                case "qtask/list":
                    return List(args.ContainsKey("username") ? args["username"] : user, args);
                case "qtask/suspend":
                    job = Find(Str(b, "id"));
                    if (job == null || job.status != "QTASK_STATUS_RENDERING") return Json(new { notefication = "Qtask is not rendering." });
                    Fold(job);
                    job.status = "QTASK_STATUS_SUSPENDED";
                    return Json(new { notefication = "Qtask is suspended." });
                case "qtask/resume":
                    job = Find(Str(b, "id"));
                    if (job == null || job.status != "QTASK_STATUS_SUSPENDED") return Json(new { code = "-1", notefication = "Qtask is not suspended." });
                    if (Balance(job.user) <= 0) return Json(new { code = "-3", notefication = "Balance is not enough." });
                    job.since = DateTime.UtcNow;
                    job.status = "QTASK_STATUS_RENDERING";
                    return Json(new { code = "0", notefication = "Qtask is resumed." });
                case "qtask/stop":
                    job = Find(Str(b, "id"));
                    if (job == null || (job.status != "QTASK_STATUS_RENDERING" && job.status != "QTASK_STATUS_SUSPENDED")) return Json(new { notefication = "Qtask can not be stoped." });
                    Fold(job);
                    job.status = "QTASK_STATUS_STOPED";
                    return Json(new { notefication = "Qtask is stoped." });
                case "qtask/delete":
                    job = Find(Str(b, "id"));
                    if (job == null) return Json(new { notefication = "Qtask is not found." });
                    jobs.Remove(job);
                    string output = Path.Combine(Folder, "output", job.uid);
                    if (Directory.Exists(output)) Directory.Delete(output, true);
                    return Json(new { notefication = "Qtask is deleted." });
                case "qtask/accelerate":
                    job = Find(Str(b, "id"));
                    if (job == null || job.status != "QTASK_STATUS_RENDERING") return Json(new { notefication = "Qtask is not rendering." });
                    Fold(job);
                    job.speed *= 2;
                    return Json(new { notefication = "Accelerating qtask." });
                case "qtask/errorInfo":
                    job = jobs.FirstOrDefault(j => args.ContainsKey("jobid") && j.r_jobid == args["jobid"]);
                    return Json(job == null ? new List<string>() : job.errors);
                case "qtask/prerendercameraframes":
                    job = jobs.LastOrDefault(j => j.pre && args.ContainsKey("file_uid") && j.fileid == args["file_uid"]);
                    if (job == null) return NotFound("no pre-render job for this file");
                    return Json(new { frames = string.Join(",", job.frames), carema = Join(Pick(job.config, "settings", "cameraconfig", "renderCameras")) });
                case "qtask/excellist":
                    return ExcelList(args);
                case "qtask/download":
                    job = Find(args.ContainsKey("id") ? args["id"] : null);
                    if (job == null || job.status != "QTASK_STATUS_COMPLETED") return Json(new { notification = "Qtask has no result." });
                    // The client strips every "\" from this reply, so an apostrophe is not escaped.
                    return Text(json.Serialize(new { url = BaseUrl + "output/" + job.uid + "/" + Uri.EscapeDataString(job.ResultName), name = job.ResultName }).Replace("\\u0027", "'"), "application/json");
            }
            return NotFound("no such call: " + name);
        }

        /// <summary>
        /// scenarioanalysis/plugininfos: {"maya":{"&lt;plugin&gt;":[{"version","appVersion":"2016 x64"}]},"3dsMax":{…}}
        /// </summary>
        private Reply PluginInfos()
        {
            Dictionary<string, object> serverPlugins = new Dictionary<string, object>();
            foreach (IGrouping<string, string[]> app in Plugins.GroupBy(p => p[0]))
            {
                serverPlugins[app.Key] = app.GroupBy(p => p[2]).ToDictionary(p => p.Key, p => p.Select(v => new { version = v[3], appVersion = v[1] }).ToList());
            }
            return Json(serverPlugins);
        }

        /// <summary>
        /// qtask/sumbit: a job of the uploaded file, with the frames of its configuration
        /// (a pre-render job keeps the frames it was given)
        /// </summary>
        private Reply Submit(Dictionary<string, object> b, string user)
        {
            if (Balance(user) <= 0)
            {
                return Json(new { notification = "Balance is not enough." });
            }
            Job job = new Job();
            job.uid = Guid.NewGuid().ToString("N");
            job.r_jobid = (nextJobId++).ToString();
            job.user = user;
            job.fileid = Str(b, "fileid") ?? "";
            job.node_tag = Str(b, "node_tag");
            job.pre = Convert.ToString(b["rendertype"]) == "0";
            job.created = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            job.since = DateTime.UtcNow;
            configs.TryGetValue(job.fileid, out job.config);

            string upload = Path.Combine(Folder, "upload", job.fileid);
            string scene = Directory.Exists(upload) ? Directory.GetFiles(upload).FirstOrDefault() : null;
            job.taskname = scene == null ? job.fileid : Path.GetFileName(scene);

            List<string> range = new List<string>();
            double first, last, step;
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (double.TryParse(Convert.ToString(Pick(job.config, "settings", "framesrangeconfig", "startFrame"), inv), NumberStyles.Float, inv, out first)
                && double.TryParse(Convert.ToString(Pick(job.config, "settings", "framesrangeconfig", "endFrame"), inv), NumberStyles.Float, inv, out last))
            {
                if (!double.TryParse(Convert.ToString(Pick(job.config, "settings", "framesoffset"), inv), NumberStyles.Float, inv, out step) || step < 1) step = 1;
                for (double f = first; f <= last; f += step) range.Add(f.ToString(inv));
            }
            if (job.pre)
            {
                job.frames = ((b.ContainsKey("prerenderframes") ? b["prerenderframes"] : null) as IEnumerable ?? new object[0]).Cast<object>().Select(Convert.ToString).ToList();
                if (job.frames.Count == 0) job.frames = range.Take(1).ToList();
            }
            else
            {
                job.frames = range;
                if (b.ContainsKey("ignorecameraframes"))
                {
                    // {"frameStep":…,"startFrame":"1,50,100"}: the frames the pre-render job already rendered
                    string[] ignored = (Str(ReadJson(Encoding.UTF8.GetBytes(Str(b, "ignorecameraframes"))), "startFrame") ?? "").Split(',');
                    job.frames.RemoveAll(f => ignored.Contains(f));
                }
            }

            if (job.config == null) job.errors.Add("No render configuration (scenarioanalysis/configex) was sent for file " + job.fileid + ".");
            if (scene == null) job.errors.Add("The scene file " + job.fileid + " was not uploaded.");
            job.status = job.errors.Count > 0 ? "QTASK_STATUS_FAILED" : "QTASK_STATUS_RENDERING";
            jobs.Add(job);
            return Json(new { notification = "success" });
        }

        /// <summary>
        /// qtask/list: the user's jobs, newest first, in one zone (node_tag) or of one file (uid)
        /// </summary>
        private Reply List(string user, Dictionary<string, string> args)
        {
            IEnumerable<Job> list = jobs.Where(j => j.user == user).Reverse();
            if (args.ContainsKey("node_tag") && args["node_tag"] != "") list = list.Where(j => j.node_tag == args["node_tag"]);
            if (args.ContainsKey("uid")) list = list.Where(j => j.fileid == args["uid"]);
            if (args.ContainsKey("offset") && args.ContainsKey("pagesize")) list = list.Skip(int.Parse(args["offset"])).Take(int.Parse(args["pagesize"]));
            if (!list.Any())
            {
                return Text("{\"notification\":\"Qtask list is empty\"}", "application/json");
            }
            return Json(list.Select(j => new
            {
                uid = j.uid,
                taskname = j.taskname,
                cost = "0",
                status = j.status,
                create_time = j.created.ToString(),
                is_old = "0",
                thumb_url = "",
                progress = (int)(Math.Min(j.Progress(renderSeconds), 1) * 100) + "%",
                statusDisplay = StatusDisplay(j.status),
                r_jobid = j.r_jobid
            }));
        }

        /// <summary>
        /// qtask/excellist: the user's jobs of the zone as a CSV file; the reply is its url as a JSON string
        /// </summary>
        private Reply ExcelList(Dictionary<string, string> args)
        {
            string user = args.ContainsKey("username") ? args["username"] : "";
            string tag = args.ContainsKey("node_tag") ? args["node_tag"] : "";
            List<Job> list = jobs.Where(j => j.user == user && (tag == "" || j.node_tag == tag)).ToList();
            if (list.Count == 0)
            {
                return Json("is empty");
            }
            StringBuilder csv = new StringBuilder("任务编号,任务名称,状态,费用,创建时间\r\n");
            foreach (Job j in list)
            {
                string created = DateTimeOffset.FromUnixTimeSeconds(j.created).LocalDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                csv.Append(string.Join(",", new[] { j.r_jobid, j.taskname, StatusDisplay(j.status), "0", created }.Select(v => "\"" + v.Replace("\"", "\"\"") + "\"")) + "\r\n");
            }
            string name = "jobs-" + user + "-" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv";
            Directory.CreateDirectory(Path.Combine(Folder, "export"));
            File.WriteAllText(Path.Combine(Folder, "export", name), csv.ToString(), new UTF8Encoding(true));
            return Json(BaseUrl + "export/" + Uri.EscapeDataString(name));
        }

        /// <summary>
        /// &lt;url&gt;/file: keeps one chunk (multipart field "file", form serverSavePath)
        /// </summary>
        private Reply SaveChunk(HttpListenerRequest req, byte[] body)
        {
            byte[] file;
            string fileName;
            NameValueCollection form = ReadForm(req, body, out file, out fileName);
            if (!uploads.Contains(form["serverSavePath"] ?? ""))
            {
                return NotFound("no such upload: " + form["serverSavePath"]);
            }
            string parts = Path.Combine(Folder, "upload", form["serverSavePath"], "parts");
            Directory.CreateDirectory(parts);
            File.WriteAllBytes(Path.Combine(parts, Path.GetFileName(fileName)), file);
            return Text("ok");
        }

        /// <summary>
        /// &lt;url&gt;: joins the chunks in numeric order into upload/&lt;serverSavePath&gt;/&lt;fileName&gt;
        /// </summary>
        private Reply JoinChunks(NameValueCollection form)
        {
            string dir = Path.Combine(Folder, "upload", form["serverSavePath"]);
            string parts = Path.Combine(dir, "parts");
            if (!Directory.Exists(parts))
            {
                return Text("no chunks for " + form["serverSavePath"]);
            }
            using (FileStream target = File.Create(Path.Combine(dir, Path.GetFileName(form["fileName"]))))
            {
                foreach (string part in Directory.GetFiles(parts).OrderBy(p => long.Parse(Path.GetFileNameWithoutExtension(p))))
                {
                    byte[] data = File.ReadAllBytes(part);
                    target.Write(data, 0, data.Length);
                }
            }
            Directory.Delete(parts, true);
            return Text("ok");
        }

        /// <summary>
        /// downfile: cuts output/&lt;task&gt;/&lt;zipFileFrom&gt; into &lt;zipFileTo&gt;/1.gz … n.gz (raw slices) and answers "&lt;name&gt;:&lt;n&gt;"
        /// </summary>
        private Reply SplitResult(NameValueCollection form)
        {
            string to = form["zipFileTo"];
            string archive = Path.Combine(Folder, "output", to.Split('/')[0], form["zipFileFrom"]);
            if (!File.Exists(archive))
            {
                return NotFound("no result " + form["zipFileFrom"]);
            }
            string parts = Path.Combine(Folder, "output", to);
            if (Directory.Exists(parts)) Directory.Delete(parts, true);
            Directory.CreateDirectory(parts);
            byte[] data = File.ReadAllBytes(archive);
            int count = 0;
            for (int at = 0; at < data.Length; at += PartSize)
            {
                File.WriteAllBytes(Path.Combine(parts, ++count + ".gz"), data.Skip(at).Take(PartSize).ToArray());
            }
            return Text(form["zipFileFrom"] + ":" + count);
        }

        private Reply UpdateXml()
        {
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<UpdateInfo><AppName>RenderClient</AppName><AppVersion>" + UpdateVersion
                + "</AppVersion><RequiredMinVersion>" + ShippedVersion + "</RequiredMinVersion><Desc>RenderClient " + UpdateVersion + "</Desc></UpdateInfo>";
            return Text(xml, "text/xml");
        }

        /// <summary>
        /// A flat zip (no folder entries) with a readme of the update
        /// </summary>
        private Reply UpdateZip()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                using (StreamWriter w = new StreamWriter(zip.CreateEntry("UpdateReadme.txt").Open(), new UTF8Encoding(false)))
                {
                    w.Write("RenderClient update " + UpdateVersion + ", served by RenderFarmServer (a stand-in): it only carries this file.\r\n");
                }
                return new Reply { Type = "application/zip", Data = ms.ToArray() };
            }
        }

        /// <summary>
        /// Completes the jobs whose render time has passed
        /// </summary>
        private void Refresh()
        {
            foreach (Job job in jobs.Where(j => j.status == "QTASK_STATUS_RENDERING" && j.Progress(renderSeconds) >= 1))
            {
                Complete(job);
            }
        }

        /// <summary>
        /// The result: output/&lt;uid&gt;/&lt;name&gt;.zip with one small file per frame
        /// </summary>
        private void Complete(Job job)
        {
            string dir = Path.Combine(Folder, "output", job.uid);
            Directory.CreateDirectory(dir);
            string scene = Path.GetFileNameWithoutExtension(Convert.ToString(Pick(job.config, "analysisfile")) ?? "");
            if (scene == "") scene = Path.GetFileNameWithoutExtension(job.taskname);
            using (FileStream fs = File.Create(Path.Combine(dir, job.ResultName)))
            using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Create))
            {
                foreach (string frame in job.frames)
                {
                    int number;
                    string entry = scene + "." + (int.TryParse(frame, out number) ? number.ToString("D4") : frame) + ".txt";
                    using (StreamWriter w = new StreamWriter(zip.CreateEntry(entry).Open(), new UTF8Encoding(false)))
                    {
                        w.WriteLine("RenderFarmServer stand-in result: nothing was rendered.");
                        w.WriteLine("task: " + job.taskname + " (" + job.r_jobid + (job.pre ? ", pre-render" : "") + ")");
                        w.WriteLine("frame: " + frame);
                        w.WriteLine("cameras: " + Join(Pick(job.config, "settings", "cameraconfig", "renderCameras")));
                        w.WriteLine("layers: " + Join(Pick(job.config, "settings", "layers", "renderLayers")));
                        w.WriteLine("size: " + Pick(job.config, "settings", "outputwidthheight", "width") + "x" + Pick(job.config, "settings", "outputwidthheight", "height"));
                        w.WriteLine("renderer: " + Pick(job.config, "settings", "renderer"));
                    }
                }
            }
            job.status = "QTASK_STATUS_COMPLETED";
        }

        /// <summary>
        /// Keeps the progress made so far and restarts the clock (before a pause or a change of speed)
        /// </summary>
        private void Fold(Job job)
        {
            job.done = job.Progress(renderSeconds);
            job.since = DateTime.UtcNow;
        }

        private Job Find(string uid)
        {
            return jobs.FirstOrDefault(j => j.uid == uid);
        }

        private double Balance(string user)
        {
            double cash;
            return balances.TryGetValue(user ?? "", out cash) ? cash : 0;
        }

        private static string StatusDisplay(string status)
        {
            switch (status)
            {
                case "QTASK_STATUS_RENDERING": return "渲染中";
                case "QTASK_STATUS_SUSPENDED": return "暂停";
                case "QTASK_STATUS_STOPED": return "停止";
                case "QTASK_STATUS_COMPLETED": return "完成";
                default: return "失败";
            }
        }

        /// <summary>
        /// Walks nested JSON objects, e.g. Pick(config, "settings", "renderer"); null when a key is missing
        /// </summary>
        private static object Pick(object o, params string[] keys)
        {
            foreach (string key in keys)
            {
                IDictionary<string, object> d = o as IDictionary<string, object>;
                o = d != null && d.ContainsKey(key) ? d[key] : null;
            }
            return o;
        }

        private static string Join(object o)
        {
            return o is IEnumerable && !(o is string) ? string.Join(",", ((IEnumerable)o).Cast<object>()) : Convert.ToString(o);
        }

        private static string Str(Dictionary<string, object> b, string key)
        {
            return b.ContainsKey(key) ? Convert.ToString(b[key]) : null;
        }

        /// <summary>
        /// A JSON body, whatever the Content-Type
        /// </summary>
        private Dictionary<string, object> ReadJson(byte[] body)
        {
            string text = Encoding.UTF8.GetString(body).Trim();
            return text == "" ? new Dictionary<string, object>() : json.Deserialize<Dictionary<string, object>>(text);
        }

        private static NameValueCollection ReadForm(HttpListenerRequest req, byte[] body)
        {
            byte[] file;
            string fileName;
            return ReadForm(req, body, out file, out fileName);
        }

        /// <summary>
        /// A form post, application/x-www-form-urlencoded or multipart/form-data (with at most one file)
        /// </summary>
        private static NameValueCollection ReadForm(HttpListenerRequest req, byte[] body, out byte[] file, out string fileName)
        {
            NameValueCollection form = new NameValueCollection();
            file = null;
            fileName = null;
            Match boundary = Regex.Match(req.ContentType ?? "", "multipart/form-data.*boundary=\"?([^\";]+)", RegexOptions.IgnoreCase);
            if (!boundary.Success)
            {
                foreach (string pair in Encoding.UTF8.GetString(body).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    form.Add(WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq)), eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1)));
                }
                return form;
            }
            byte[] mark = Encoding.ASCII.GetBytes("--" + boundary.Groups[1].Value);
            byte[] blank = Encoding.ASCII.GetBytes("\r\n\r\n");
            for (int at = IndexOf(body, mark, 0), next; at >= 0; at = next)
            {
                next = IndexOf(body, mark, at + mark.Length);
                if (next < 0) break;
                int head = at + mark.Length + 2;
                int data = IndexOf(body, blank, head) + 4;
                string headers = Encoding.UTF8.GetString(body, head, data - 4 - head);
                byte[] value = new byte[next - 2 - data];
                Array.Copy(body, data, value, 0, value.Length);
                Match name = Regex.Match(headers, "[; ]name=\"([^\"]*)\"");
                Match filename = Regex.Match(headers, "filename=\"([^\"]*)\"");
                if (filename.Success)
                {
                    file = value;
                    fileName = filename.Groups[1].Value;
                }
                else
                {
                    form.Add(name.Groups[1].Value, Encoding.UTF8.GetString(value));
                }
            }
            return form;
        }

        private static int IndexOf(byte[] data, byte[] find, int from)
        {
            for (int i = from; i <= data.Length - find.Length; i++)
            {
                int k = 0;
                while (k < find.Length && data[i + k] == find[k]) k++;
                if (k == find.Length) return i;
            }
            return -1;
        }

        private Reply Json(object o)
        {
            return Text(json.Serialize(o), "application/json");
        }

        private static Reply Text(string text, string type = "text/plain")
        {
            return new Reply { Type = type + "; charset=utf-8", Data = Encoding.UTF8.GetBytes(text) };
        }

        private static Reply NotFound(string text)
        {
            Reply reply = Text(text);
            reply.Code = 404;
            return reply;
        }

        private class Reply
        {
            public int Code = 200;
            public string Type;
            public byte[] Data;
        }

        /// <summary>
        /// A render job; field names as TaskDataModel
        /// </summary>
        private class Job
        {
            public string uid, r_jobid, user, fileid, node_tag, taskname, status;
            public long created;
            public bool pre;
            public List<string> frames;
            public Dictionary<string, object> config;
            public List<string> errors = new List<string>();

            /// <summary>
            /// Share rendered before since; since is when the clock last started; accelerate doubles speed
            /// </summary>
            public double done, speed = 1;
            public DateTime since;

            public string ResultName
            {
                get { return Path.GetFileNameWithoutExtension(taskname) + ".zip"; }
            }

            /// <summary>
            /// Share of the frames rendered (0..1, more once overdue)
            /// </summary>
            public double Progress(double renderSeconds)
            {
                if (status != "QTASK_STATUS_RENDERING") return status == "QTASK_STATUS_COMPLETED" ? 1 : done;
                return renderSeconds <= 0 ? 1 : done + (DateTime.UtcNow - since).TotalSeconds * speed / renderSeconds;
            }
        }
    }
}
