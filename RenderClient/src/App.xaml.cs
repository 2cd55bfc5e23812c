/*
 * Sets up the client at startup: it picks the server environment from Config.ini, writes default
 * addresses and work folders into that file on the first run, and copies the settings into the
 * shared static constValue fields. OnStartup decides first run versus later start by whether any
 * PostMessage or DedLine key already holds a value, then fills constValue either from freshly
 * written keys or from the file as it stands. GetSettingToModel loads the keys shared by every
 * environment, plus the Links section. After configuration, the process either shuts down because
 * the updater is running, or passes its arguments to an already running instance over a local
 * socket and exits, or runs the version check before the window starts.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using RenderClient.Business;

namespace RenderClient
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Used only to count running processes by name when OnStartup decides whether this
        /// instance may go on.
        /// </summary>
        private ComMethods comMethods = new ComMethods();

        /// <summary>
        /// Every setting is read from and written to Config.ini with ReadIniData(section, key,
        /// default, file), and the default is always "", so a missing key and an empty key look the
        /// same to this method.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // The version key picks the environment: "0" and "3" use the "test" section, while "1"
            // and "2" use the "formal" section. Any other non-empty value passes this check but
            // matches no branch below.
            string environment = OperateIniFile.ReadIniData("version", "ver", "", "Config.ini");
            if (string.IsNullOrEmpty(environment))
            {
                MessageBox.Show("配置文件出错，请联系管理员");
                // Returning here skips everything else, base.OnStartup included, so no constValue
                // setting is filled in.
                return;
            }
            // All four keys are read whatever the environment is, because the first-run test below
            // looks at both sections.
            var Test_PostMessage = OperateIniFile.ReadIniData("test", "PostMessage", "", "Config.ini");
            var Formal_PostMessage = OperateIniFile.ReadIniData("formal", "PostMessage", "", "Config.ini");
            var Test_DedLine = OperateIniFile.ReadIniData("test", "DedLine", "", "Config.ini");
            var Formal_DedLine = OperateIniFile.ReadIniData("formal", "DedLine", "", "Config.ini");
            // First run is recognised by both PostMessage keys and both DedLine keys being empty
            // (environments "2" and "3" write DedLine but no PostMessage). Once any of them holds
            // a value, later starts only read the file and never rewrite the addresses.
            if (string.IsNullOrEmpty(Test_PostMessage) && string.IsNullOrEmpty(Formal_PostMessage) && string.IsNullOrEmpty(Test_DedLine) && string.IsNullOrEmpty(Formal_DedLine))
            {

                //检测node个数
                OperateIniFile.WriteIniData("MaxNodesNum", "Num", "5", "Config.ini");
                Int32 nodesNum;
                // The value was just written as "5", so this yields 5. A value that does not parse
                // as an integer gives 0.
                constValue.MaxNodesNum = Int32.TryParse(OperateIniFile.ReadIniData("MaxNodesNum", "Num", "", "Config.ini"), out nodesNum) ? nodesNum : 0;
                // The first run stores absolute paths built from the program folder. On later
                // starts Path.Combine returns such an absolute second part unchanged.
                OperateIniFile.WriteIniData("Path", "TempPath", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Path\TempPath"), "Config.ini");
                OperateIniFile.WriteIniData("Path", "DownloadPath", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Path\DownloadPath"), "Config.ini");
                Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Path\TempPath"));
                Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Path\TempPath\Upload"));
                Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Path\TempPath\Download"));
                Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Path\DownloadPath"));
                // The paths are read back from the file rather than taken from the values just
                // written, so constValue holds whatever the file actually kept.
                constValue.TempPath = OperateIniFile.ReadIniData("Path", "TempPath", "", "Config.ini");
                constValue.DownloadPath = OperateIniFile.ReadIniData("Path", "DownloadPath", "", "Config.ini");

                if (environment == "0")
                {
                    // Environment "0" is the only branch that writes every "test" key,
                    // PostMessage, address, SpiltFileZip, splitSavePath, deleteFolder and
                    // DownloadBaseURL among them. It also writes the Links section.
                    OperateIniFile.WriteIniData("test", "PostMessage", "http://192.168.128.50:5010/filem", "Config.ini");
                    OperateIniFile.WriteIniData("test", "address", "http://192.168.128.50:5010/file", "Config.ini");
                    OperateIniFile.WriteIniData("test", "SpiltFileZip", "http://192.168.128.50:5010/downfile", "Config.ini");
                    OperateIniFile.WriteIniData("test", "jsonFile", "scenarioanalysis/plugininfos", "Config.ini");
                    OperateIniFile.WriteIniData("test", "splitSavePath", "/var/qr_output/", "Config.ini");
                    OperateIniFile.WriteIniData("test", "DedLine", "http://api.render.testsite.example/api.php/qrender/", "Config.ini");
                    OperateIniFile.WriteIniData("test", "uploadFile", "storage/upload", "Config.ini");
                    OperateIniFile.WriteIniData("test", "deleteFolder", "http://192.168.128.50:5010/dirDelete", "Config.ini");
                    OperateIniFile.WriteIniData("test", "DownloadBaseURL", "http://www.downloads.example/output/", "Config.ini");
                    OperateIniFile.WriteIniData("test", "DedLineFilePath", "download?file=/deadrepos/upload/", "Config.ini");
                    OperateIniFile.WriteIniData("test", "RemoteUrl", "http://api.render.service.example:8182/", "Config.ini");
                    OperateIniFile.WriteIniData("test", "Script_maya", "http://render.testsite.example/script/getFiles.mel", "Config.ini");
                    OperateIniFile.WriteIniData("test", "Script_Max", "http://render.testsite.example/script/analize.ms", "Config.ini");

                    OperateIniFile.WriteIniData("Links", "Register", "http://rendertest.testsite.example/new_register.html", "Config.ini");
                    OperateIniFile.WriteIniData("Links", "ForgotPassword", "http://rendertest.testsite.example/new_forgetPsd.html", "Config.ini");
                    OperateIniFile.WriteIniData("Links", "Help", "http://rendertest.testsite.example/helpDoc.html", "Config.ini");
                    OperateIniFile.WriteIniData("Links", "Charge", "http://rendertest.testsite.example/czcenter.html", "Config.ini");
                    OperateIniFile.WriteIniData("Links", "Web", "http://rendertest.testsite.example", "Config.ini");

                    // Only the six keys that GetSettingToModel does not cover are read here. The
                    // remaining section keys and the links come from the call at the end of the
                    // branch.
                    constValue.PostMessage = OperateIniFile.ReadIniData("test", "PostMessage", "", "Config.ini");
                    constValue.address = OperateIniFile.ReadIniData("test", "address", "", "Config.ini");
                    constValue.SpiltFileZip = OperateIniFile.ReadIniData("test", "SpiltFileZip", "", "Config.ini");
                    constValue.splitSavePath = OperateIniFile.ReadIniData("test", "splitSavePath", "", "Config.ini");
                    constValue.deleteFolder = OperateIniFile.ReadIniData("test", "deleteFolder", "", "Config.ini");
                    constValue.DownloadBaseURL = OperateIniFile.ReadIniData("test", "DownloadBaseURL", "", "Config.ini");

                    GetSettingToModel("test");
                }
                else if (environment == "1")
                {
                    // Environment "1" writes the full "formal" section but no Links keys.
                    // GetSettingToModel therefore reads the links as "" unless the file already
                    // had them.
                    OperateIniFile.WriteIniData("formal", "PostMessage", "http://api.render.service.example:8181/filem", "Config.ini");
                    OperateIniFile.WriteIniData("formal", "address", "http://api.render.service.example:8181/file", "Config.ini");
                    OperateIniFile.WriteIniData("formal", "SpiltFileZip", "http://api.render.service.example:8181/downfile", "Config.ini");
                    OperateIniFile.WriteIniData("formal", "jsonFile", "scenarioanalysis/plugininfos", "Config.ini");
                    OperateIniFile.WriteIniData("formal", "splitSavePath", "/var/qr_output/", "Config.ini");
                    OperateIniFile.WriteIniData("formal", "DedLine", "http://api.render.service.example:80/api.php/qrender/", "Config.ini");
                    OperateIniFile.WriteIniData("formal", "uploadFile", "storage/upload", "Config.ini");
                    OperateIniFile.WriteIniData("formal", "deleteFolder", "http://api.render.service.example:8181/dirDelete", "Config.ini");
                    OperateIniFile.WriteIniData("formal", "DownloadBaseURL", "http://api.render.service.example:80/output/", "Config.ini");
                    OperateIniFile.WriteIniData("formal", "DedLineFilePath", "download?file=/deadrepos/upload/", "Config.ini");
                    OperateIniFile.WriteIniData("formal", "RemoteUrl", "http://api.render.service.example:8182/", "Config.ini");
                    OperateIniFile.WriteIniData("formal", "Script_maya", "http://api.render.service.example:8182/script/getFiles.mel", "Config.ini");
                    OperateIniFile.WriteIniData("formal", "Script_Max", "http://api.render.service.example:8182/script/analize.ms", "Config.ini");
                    // As in environment "0", these are the six keys that GetSettingToModel leaves
                    // out.
                    constValue.PostMessage = OperateIniFile.ReadIniData("formal", "PostMessage", "", "Config.ini");
                    constValue.address = OperateIniFile.ReadIniData("formal", "address", "", "Config.ini");
                    constValue.SpiltFileZip = OperateIniFile.ReadIniData("formal", "SpiltFileZip", "", "Config.ini");
                    constValue.splitSavePath = OperateIniFile.ReadIniData("formal", "splitSavePath", "", "Config.ini");
                    constValue.deleteFolder = OperateIniFile.ReadIniData("formal", "deleteFolder", "", "Config.ini");
                    constValue.DownloadBaseURL = OperateIniFile.ReadIniData("formal", "DownloadBaseURL", "", "Config.ini");
                    GetSettingToModel("formal");
                }
                else if (environment == "2")
                {
                    // Environment "2" writes into the "formal" section and "3" into the "test"
                    // section, but neither writes PostMessage. The DedLine each writes ends the
                    // first run, so later starts keep what the user edits in the file.
                    OperateIniFile.WriteIniData("formal", "jsonFile", "scenarioanalysis/plugininfos", "Config.ini");
                    // This DedLine is what later starts see as non-empty, so the "2" setup runs
                    // once only.
                    OperateIniFile.WriteIniData("formal", "DedLine", "http://renderapi.company.example/api.php/qrender/", "Config.ini");
                    OperateIniFile.WriteIniData("formal", "uploadFile", "storage/upload", "Config.ini");
                    OperateIniFile.WriteIniData("formal", "RemoteUrl", "http://www.company.example/QRender/", "Config.ini");
                    OperateIniFile.WriteIniData("formal", "DedLineFilePath", "download?file=/deadrepos/upload/", "Config.ini");
                    OperateIniFile.WriteIniData("formal", "Script_maya", "http://render.company.example/script/getFiles.mel", "Config.ini");
                    OperateIniFile.WriteIniData("formal", "Script_Max", "http://render.company.example/script/analize.ms", "Config.ini");
                    OperateIniFile.WriteIniData("Links", "Register", "http://render.company.example/new_register.html", "Config.ini");
                    OperateIniFile.WriteIniData("Links", "ForgotPassword", "http://render.company.example/new_forgetPsd.html", "Config.ini");
                    OperateIniFile.WriteIniData("Links", "Help", "http://render.company.example/helpDoc.html", "Config.ini");
                    OperateIniFile.WriteIniData("Links", "Charge", "http://render.company.example/czcenter.html", "Config.ini");
                    OperateIniFile.WriteIniData("Links", "Web", "http://render.company.example", "Config.ini");
                    // Environment "2" sets only the shared keys here, so PostMessage, address,
                    // SpiltFileZip, splitSavePath, deleteFolder and DownloadBaseURL are not
                    // assigned on this path.
                    GetSettingToModel("formal");
                }
                else if (environment == "3")
                {
                    OperateIniFile.WriteIniData("test", "jsonFile", "scenarioanalysis/plugininfos", "Config.ini");
                    // Writing DedLine into "test" likewise ends the first-run state for
                    // environment "3".
                    OperateIniFile.WriteIniData("test", "DedLine", "http://api.rendertest.testsite.example/api.php/qrender/", "Config.ini");
                    OperateIniFile.WriteIniData("test", "uploadFile", "storage/upload", "Config.ini");
                    OperateIniFile.WriteIniData("test", "RemoteUrl", "http://www.company.example/QRender/", "Config.ini");
                    OperateIniFile.WriteIniData("test", "DedLineFilePath", "download?file=/deadrepos/upload/", "Config.ini");
                    OperateIniFile.WriteIniData("test", "Script_maya", "http://rendertest.testsite.example/script/getFiles.mel", "Config.ini");
                    OperateIniFile.WriteIniData("test", "Script_Max", "http://rendertest.testsite.example/script//analize.ms", "Config.ini");
                    OperateIniFile.WriteIniData("Links", "Register", "http://rendertest.testsite.example/new_register.html", "Config.ini");
                    OperateIniFile.WriteIniData("Links", "ForgotPassword", "http://rendertest.testsite.example/new_forgetPsd.html", "Config.ini");
                    OperateIniFile.WriteIniData("Links", "Help", "http://rendertest.testsite.example/helpDoc.html", "Config.ini");
                    OperateIniFile.WriteIniData("Links", "Charge", "http://rendertest.testsite.example/czcenter.html", "Config.ini");
                    OperateIniFile.WriteIniData("Links", "Web", "http://rendertest.testsite.example", "Config.ini");
                    // As with "2", only the shared "test" keys and the links reach constValue.
                    GetSettingToModel("test");
                }
            }
            else
            {
                // Later starts only read. The two paths resolve against the program folder, as
                // the first run writes them; an absolute one stays as it is, and a key removed
                // from the file comes back as "", which is the program folder itself.
                Int32 nodesNum;
                // Same parse as on the first run. An edited non-numeric value, or a removed key,
                // yields 0.
                constValue.MaxNodesNum = Int32.TryParse(OperateIniFile.ReadIniData("MaxNodesNum", "Num", "", "Config.ini"), out nodesNum) ? nodesNum : 0;
                constValue.TempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, OperateIniFile.ReadIniData("Path", "TempPath", "", "Config.ini"));
                constValue.DownloadPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, OperateIniFile.ReadIniData("Path", "DownloadPath", "", "Config.ini"));
                // The four folders are created again whenever they are missing, so deleting them
                // between runs does no harm. Upload and Download always sit inside TempPath.
                if (!Directory.Exists(constValue.TempPath))
                {
                    Directory.CreateDirectory(constValue.TempPath);
                }
                if (!Directory.Exists(Path.Combine(constValue.TempPath, "Upload")))
                {
                    Directory.CreateDirectory(Path.Combine(constValue.TempPath, "Upload"));
                }
                if (!Directory.Exists(Path.Combine(constValue.TempPath, "Download")))
                {
                    Directory.CreateDirectory(Path.Combine(constValue.TempPath, "Download"));
                }
                if (!Directory.Exists(constValue.DownloadPath))
                {
                    Directory.CreateDirectory(constValue.DownloadPath);
                }
                if (environment == "0")
                {
                    // Environment "0" reads all thirteen "test" keys. GetSettingToModel then reads
                    // seven of them again and adds the links.
                    constValue.PostMessage = OperateIniFile.ReadIniData("test", "PostMessage", "", "Config.ini");
                    constValue.address = OperateIniFile.ReadIniData("test", "address", "", "Config.ini");
                    constValue.SpiltFileZip = OperateIniFile.ReadIniData("test", "SpiltFileZip", "", "Config.ini");
                    constValue.jsonFile = OperateIniFile.ReadIniData("test", "jsonFile", "", "Config.ini");
                    constValue.splitSavePath = OperateIniFile.ReadIniData("test", "splitSavePath", "", "Config.ini");
                    constValue.DedLine = OperateIniFile.ReadIniData("test", "DedLine", "", "Config.ini");
                    constValue.uploadFile = OperateIniFile.ReadIniData("test", "uploadFile", "", "Config.ini");
                    constValue.deleteFolder = OperateIniFile.ReadIniData("test", "deleteFolder", "", "Config.ini");
                    constValue.DownloadBaseURL = OperateIniFile.ReadIniData("test", "DownloadBaseURL", "", "Config.ini");
                    constValue.DedLineFilePath = OperateIniFile.ReadIniData("test", "DedLineFilePath", "", "Config.ini");
                    constValue.RemoteUrl = OperateIniFile.ReadIniData("test", "RemoteUrl", "", "Config.ini");
                    constValue.Script_maya = OperateIniFile.ReadIniData("test", "Script_maya", "", "Config.ini");
                    constValue.Script_Max = OperateIniFile.ReadIniData("test", "Script_Max", "", "Config.ini");
                    GetSettingToModel("test");
                }
                else if (environment == "1")
                {
                    // Same thirteen keys from "formal". Here too GetSettingToModel repeats seven
                    // of them and adds the links.
                    constValue.PostMessage = OperateIniFile.ReadIniData("formal", "PostMessage", "", "Config.ini");
                    constValue.address = OperateIniFile.ReadIniData("formal", "address", "", "Config.ini");
                    constValue.SpiltFileZip = OperateIniFile.ReadIniData("formal", "SpiltFileZip", "", "Config.ini");
                    constValue.jsonFile = OperateIniFile.ReadIniData("formal", "jsonFile", "", "Config.ini");
                    constValue.splitSavePath = OperateIniFile.ReadIniData("formal", "splitSavePath", "", "Config.ini");
                    constValue.DedLine = OperateIniFile.ReadIniData("formal", "DedLine", "", "Config.ini");
                    constValue.uploadFile = OperateIniFile.ReadIniData("formal", "uploadFile", "", "Config.ini");
                    constValue.deleteFolder = OperateIniFile.ReadIniData("formal", "deleteFolder", "", "Config.ini");
                    constValue.DownloadBaseURL = OperateIniFile.ReadIniData("formal", "DownloadBaseURL", "", "Config.ini");
                    constValue.DedLineFilePath = OperateIniFile.ReadIniData("formal", "DedLineFilePath", "", "Config.ini");
                    constValue.RemoteUrl = OperateIniFile.ReadIniData("formal", "RemoteUrl", "", "Config.ini");
                    constValue.Script_maya = OperateIniFile.ReadIniData("formal", "Script_maya", "", "Config.ini");
                    constValue.Script_Max = OperateIniFile.ReadIniData("formal", "Script_Max", "", "Config.ini");
                    GetSettingToModel("formal");
                }
                else if (environment == "2")
                {
                    // On later starts environments "2" and "3" read only the shared keys and
                    // links. The six PostMessage-family fields stay unassigned here as well.
                    GetSettingToModel("formal");
                }
                else if (environment == "3")
                {
                    GetSettingToModel("test");
                }
            }



            // Exactly four arguments are taken as type, username, password and file path, in that
            // order. ExitExeSend forwards them to a running instance, and any other count leaves
            // constValue.epm unset.
            if (e.Args != null && e.Args.Count() > 0 && e.Args.Count() == 4)
            {
                constValue.epm.type = e.Args[0];
                constValue.epm.username = e.Args[1];
                constValue.epm.password = e.Args[2];
                constValue.epm.filepath = e.Args[3];
            }
            GC.Collect();
            // A count above zero for the updater's process name means an update is in progress.
            // The app is asked to shut down, although execution still continues to base.OnStartup
            // below.
            if (comMethods.GetProcesses(constValue.AutoUpdater) > 0)
            {
                Application.Current.Shutdown();
            }
            else if (comMethods.GetProcesses("RenderClient") > 1)
            {
                ExitExeSend();
                Environment.Exit(0);
            }
            else
            {
                var isUpdateAuto = false;
                // Auto-update is chosen only when the first argument is exactly "true", a
                // case-sensitive match. With four arguments that same string is also stored as
                // epm.type.
                if (e.Args.Length != 0)
                {
                    if (e.Args[0].Equals("true"))
                    {
                        isUpdateAuto = true;
                    }
                }
                //检测  　　是否有更新的版本
                Task check = new Task(new CheckUpdateAppVersion(isUpdateAuto).CheckVersion);
                // Starting the task and then waiting on it blocks the startup thread until
                // CheckVersion returns, so the version check always finishes before base.OnStartup
                // runs. An exception thrown inside it comes out of Wait as an AggregateException.
                check.Start();
                check.Wait();
            }

            base.OnStartup(e);
        }
        /// <summary>
        /// Connects over TCP to port 8885 on the loopback address, or reuses
        /// constValue.clientSocket if it is already set. It then waits for one incoming message,
        /// pauses for a second, and sends the four epm fields as one space-separated string. It
        /// takes no parameters and reads everything from constValue.epm.
        /// </summary>
        public void ExitExeSend()
        {
            //向服务器发送信息   
            System.Net.IPAddress ip = System.Net.IPAddress.Parse("127.0.0.1");

            //创建连接   
            try
            {
                if (constValue.clientSocket == null)
                {
                    constValue.clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    // Connect blocks until the connection is made or fails. A failure lands in the
                    // catch below, which gives up without sending anything.
                    constValue.clientSocket.Connect(new IPEndPoint(ip, 8885));
                }
                // Receive blocks until the peer sends data or closes the connection. What it
                // receives is never looked at: the call serves only as a wait before sending. A
                // reply longer than 1024 bytes is cut short, and the rest stays unread.
                constValue.clientSocket.Receive(receiveBuffer);
            }
            catch
            {
                // If the connection or the wait fails, the socket is closed and dropped, so the
                // next call connects anew. Nothing is sent and no error is shown.
                constValue.clientSocket?.Close();
                constValue.clientSocket = null;
                return;
            }
            try
            {
                // The one-second pause runs on the calling thread, which in OnStartup is the
                // startup thread.
                Thread.Sleep(1000);
                // Fields are joined by single spaces, so a field that contains a space cannot be
                // split back apart. UTF-8 keeps a path with Chinese characters, as SocketServer
                // reads it.
                string msg = constValue.epm.type + " " + constValue.epm.username + " " + constValue.epm.password + " " + constValue.epm.filepath;
                // When epm was never filled, because the argument count was not four, the null
                // fields join as empty text. The message is then just three spaces.
                constValue.clientSocket.Send(Encoding.UTF8.GetBytes(msg));
            }
            catch
            {
                // The socket is shut down, closed and dropped only when the sleep or the send
                // throws, so the next call connects anew. After a successful send it stays open.
                constValue.clientSocket.Shutdown(SocketShutdown.Both);
                constValue.clientSocket.Close();
                constValue.clientSocket = null;
            }
        }

        /// <summary>
        /// This buffer is shared by every instance, since it is static, and exists only to give
        /// Receive a place to write. Its contents are never read.
        /// </summary>
        private static byte[] receiveBuffer = new byte[1024];
        /// <summary>
        /// Reads the seven keys that every environment writes into the given section, then five
        /// keys from the fixed Links section whatever the section is. It only reads, so it must run
        /// after the branch that writes the file on the first run. An absent key sets the matching
        /// constValue field to "".
        /// </summary>
        private void GetSettingToModel(string section)
        {
            constValue.jsonFile = OperateIniFile.ReadIniData(section, "jsonFile", "", "Config.ini");
            constValue.DedLine = OperateIniFile.ReadIniData(section, "DedLine", "", "Config.ini");
            constValue.uploadFile = OperateIniFile.ReadIniData(section, "uploadFile", "", "Config.ini");
            constValue.DedLineFilePath = OperateIniFile.ReadIniData(section, "DedLineFilePath", "", "Config.ini");
            constValue.Script_maya = OperateIniFile.ReadIniData(section, "Script_maya", "", "Config.ini");
            constValue.Script_Max = OperateIniFile.ReadIniData(section, "Script_Max", "", "Config.ini");
            constValue.RemoteUrl = OperateIniFile.ReadIniData(section, "RemoteUrl", "", "Config.ini");
            // The Links section does not depend on the section argument: "test" and "formal"
            // setups read the same links.
            constValue.LoginLinkWeb = OperateIniFile.ReadIniData("Links", "Web", "", "Config.ini");
            constValue.Charge = OperateIniFile.ReadIniData("Links", "Charge", "", "Config.ini");
            constValue.Help = OperateIniFile.ReadIniData("Links", "Help", "", "Config.ini");
            constValue.ForgotPassword = OperateIniFile.ReadIniData("Links", "ForgotPassword", "", "Config.ini");
            // The Register key is stored in LoginLink, and Web in LoginLinkWeb.
            constValue.LoginLink = OperateIniFile.ReadIniData("Links", "Register", "", "Config.ini");
        }
    }
}
