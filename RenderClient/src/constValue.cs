/*
 * Holds process-wide settings as static members of one class. These include fixed file names,
 * request paths and separators, text fields filled in at run time, and registry paths for Maya and
 * 3ds Max releases. There are also shared objects such as timers, the user record and the two
 * thread pools. The static initializers run once, when the type is first used, so these objects
 * exist before any caller touches them. Every member is static, so all threads share one copy of
 * each mutable field.
 */
using RenderClient.Module;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Timers;

namespace RenderClient
{
    public class constValue
    {
        #region 构造

        /// <summary>
        /// const values are fixed at build time; the static fields below can be reassigned while
        /// the program runs.
        /// </summary>
        public const string VERSIONFILE = "Version.txt";//生成的版本配置文件名称
        public const string UpdateApp_PATH = "UpdateApp";
        /// <summary>
        /// Declared without an initializer, so both sockets are null until some code assigns them.
        /// </summary>
        public static Socket clientSocket;//tcp客户端
        public static Socket serverSocket;//tcp服务
        /// <summary>
        /// Upload state codes: 1 running, 0 stopped, 2 finished. They are static fields rather than
        /// constants, so they can be changed at run time.
        /// </summary>
        public struct UploadStart
        {
            public static int UploadIng = 1;
            public static int UploadStop = 0;
            public static int uploadEnd = 2;
        }

        /// <summary>
        /// These nested structs only group static fields under a name; no instance is ever needed
        /// to reach them.
        /// </summary>
        public struct Login
        {
            /// <summary>
            /// 计算工程路径
            /// </summary>
            public static string ProjectPath = "";

            public static string CurrentDbPath = "";
        }

        /// <summary>
        /// 响应状态
        /// </summary>
        public struct Pmanager
        {
            public static string NoBalance = "NoBalance";
            public static string Close = "Close";
        }

        public struct ScenariosAnalysis
        {
            public static System.ComponentModel.BackgroundWorker TaskSubmitWork;
        }

        #endregion 构造

        #region 通信协议参数

        /// <summary>
        /// 提交配置
        /// </summary>
        public static string PostMessage = string.Empty;

        /// <summary>
        /// 地址例如maya,max
        /// </summary>
        public static string address = string.Empty;

        /// <summary>
        /// 上传文件后解压目录
        /// </summary>
        public static string SpiltFileZip = string.Empty;

        /// <summary>
        ///  解析成功文件
        /// </summary>
        public static string jsonFile = string.Empty;

        /// <summary>
        /// 文件分块路径C:/DeadlineRepository7/upload
        /// </summary>
        public static string splitSavePath = string.Empty;

        /// <summary>
        /// 发送deadline文件路径
        /// </summary>
        public static string DedLine = string.Empty;

        /// <summary>
        /// 上传成功文件列表
        /// </summary>
        public static string uploadFile = string.Empty;

        /// <summary>
        /// 删除文件夹
        /// </summary>
        public static string deleteFolder = string.Empty;

        /// <summary>
        /// 下载地址
        /// </summary>
        public static string DownloadBaseURL = string.Empty;

        /// <summary>
        /// 下载deadline配置文件路径
        /// </summary>
        public static string DedLineFilePath = string.Empty;

        /// <summary>
        /// 信网路径información
        /// </summary>
        public static string RemoteUrl = string.Empty;

        /// <summary>
        /// Script路径maya
        /// </summary>
        public static string Script_maya = string.Empty;

        /// <summary>
        /// Script路径3dmax
        /// </summary>
        public static string Script_Max = string.Empty;

        /// <summary>
        /// 最大并发节点数(集群大小)17/9/7
        /// </summary>
        public static int MaxNodesNum = 0;

        /// <summary>
        ///临时路径 C:/Temporary
        /// </summary>
        public static string TempPath = string.Empty;

        /// <summary>
        /// 下载文件夹
        /// </summary>
        public static string DownloadPath = string.Empty;

        /// <summary>
        /// 默认下载0，程序下载1
        /// </summary>
        public static int IsDownload = 0;

        #endregion 通信协议参数

        #region 回退程序路径

        /// <summary>
        /// Expands %SystemRoot% once, when the type initializes; if the variable is not set, the
        /// text is kept unchanged.
        /// </summary>
        public static readonly string _OSPath = Environment.ExpandEnvironmentVariables("%SystemRoot%");
        public static string _Max_filePath = string.Empty;
        public static string _Maya_filePath = string.Empty;
        public static string LoginLinkWeb = "http://render.infra.example/";
        public static string LoginLink = "http://cloud.infra.example:7779/pmanager/portal/register.do?gourl=http://render.infra.example";
        public static string ForgotPassword = string.Empty;
        public static string Help = string.Empty;
        public static string Charge = string.Empty;
        /// <summary>
        /// Helper executables given as relative paths under a dist folder.
        /// </summary>
        public static string pyzipexe = "dist\\zipunzipexe.exe";
        public static string analizeexe = "dist\\analize.exe";
        public static string mayaexe = "dist\\getInfo.exe";
        public static string maxmsexe = "dist\\maxms.exe";
        public static string maxms = "analize.ms";
        public static string AutoUpdater = "AutoUpdater";
        public static string SoftWare = "mayabatch.exe";
        public static string SoftMaxWare = "3dsmax.exe";

        /// <summary>
        /// Registry key paths, one per Maya release; SoftNames holds the matching name at the same
        /// index, six entries each.
        /// </summary>
        public static string[] SoftPaths = new string[]{
                 "SOFTWARE\\Autodesk\\Maya\\2012\\Setup\\InstallPath",
                "SOFTWARE\\Autodesk\\Maya\\2013\\Setup\\InstallPath",
                "SOFTWARE\\Autodesk\\Maya\\2014\\Setup\\InstallPath",
                "SOFTWARE\\Autodesk\\Maya\\2015\\Setup\\InstallPath",
                "SOFTWARE\\Autodesk\\Maya\\2016\\Setup\\InstallPath",
                 "SOFTWARE\\Autodesk\\Maya\\2017\\Setup\\InstallPath"
                 };

        public static string[] SoftNames = new string[]{ "maya2012","maya2013","maya2014","maya2015","maya2016","maya2017"};

        /// <summary>
        /// Eight 3ds Max key paths, paired only by position with the eight names in SoftMaxNames.
        /// </summary>
        public static string[] SoftMaxPaths = new string[]{ 
                 "SOFTWARE\\Autodesk\\3dsMax\\12.0",
                "SOFTWARE\\Autodesk\\3dsMax\\13.0",
                "SOFTWARE\\Autodesk\\3dsMax\\14.0",
                "SOFTWARE\\Autodesk\\3dsMax\\15.0",
                "SOFTWARE\\Autodesk\\3dsMax\\16.0",
                   "SOFTWARE\\Autodesk\\3dsMax\\17.0",
                   "SOFTWARE\\Autodesk\\3dsMax\\18.0",
                   "SOFTWARE\\Autodesk\\3dsMax\\19.0",
                 };

        public static string[] SoftMaxNames = new string[] { "3dmax2010", "3dmax2011", "3dmax2012", "3dmax2013", "3dmax2014", "3dmax2015", "3dmax2016", "3dmax2017" };

        public static SoftWareM RegistryKeyPaths = new SoftWareM();

        public static int PagCount = 11;

        public static int RequestPagCount = 5;

        public static int PagMaxCount = 200;

        public static string webLogin = "http://render.portal.example/czcenter.html";

        public static string webIndex = "http://www.vendor.example";

        public static bool isDistinct = true;

        public static string err = "err";

        /// <summary>
        /// Wildcard file patterns in the form Directory.GetFiles accepts as a search pattern.
        /// </summary>
        public static List<string> otherType = new List<string>() { "*.mcx", "*.mcc" };

        public static string Filexml = "缓存xml文件";

        public static string splitStr = "|";

        /// <summary>
        /// Analysis log category labels; Filexml holds the same text as the sixth entry.
        /// </summary>
        public static string[] FkLog = new string[] { "纹理文件", "环境贴图", "MentalRay代理文件", "arnold代理文件", "参考文件", "缓存xml文件", "yeti文件" };//分析日志

        public static int timerClose = 3;

        /// <summary>
        /// The timers are created when the type initializes. Like any new System.Timers.Timer they
        /// stay disabled, with a 100 ms interval, until code sets them up and starts them.
        /// </summary>
        public static System.Timers.Timer aTimerScenariosAnalysis = new System.Timers.Timer();

        public static System.Timers.Timer aTimerFileUpload = new System.Timers.Timer();

        public static System.Timers.Timer aTimerTaskManage = new System.Timers.Timer();

        public static System.Timers.Timer ResultDownLoad_timer = new System.Timers.Timer();

        public static string maya = "maya ";
        public static string dmax = "3dsMax ";
        #endregion 回退程序路径

        #region 提交任务网络协议

        /// <summary>
        /// 左侧菜单文件编号左补值
        /// </summary>
        public static int PadLeftFile = 10;

        /// <summary>
        /// Relative request paths, written without a leading slash.
        /// </summary>
        public static string getToken = "auth/getToken";
        public static string checkToken = "checkToken";//校验token
        public static string jsonFileName = "plugins.json";
        public static string PostTaskRequest = "0";// 本地程序提交任务默认0

        public static SysSetting globalSetting = new SysSetting();//全局配置文件

        public static string userKey = "userKey";//cookie名称

        public static bool isAutoObjectToFile = true;//自动对象到文件

        #endregion 提交任务网络协议

        #region Response

        public static readonly string INVALID_TOKEN = "invalid token";

        public static readonly string INVALID_TOKEN_STRING = "网络异常，请稍后再试";

        /// <summary>
        /// Separator sets in the char[] form that string.Split takes.
        /// </summary>
        public static char[] jobSplitThree = { ':', '=' };

        public static char[] jobSplitTwo = { ',' };

        public static char[] jobSplit = { ';' };

        /// <summary>
        /// A multi-character separator; splitting on it needs a string[] overload of Split.
        /// </summary>
        public static string dedlineSplit = "|||";

        #endregion Response

        #region 用户认证协议

        /// <summary>
        /// user info
        /// </summary>
        public static UserRM usrm = new UserRM();

        public static CreateTokenM ctm = new CreateTokenM();

        public static string PostScenarioAnalysis = "scenarioanalysis/configex";

        public static string PostpreRending = "qtask/sumbit";
        public static string PostDropRendJob = "dropRendJob";
        public static string PostTaskUpSize = "quicklyRendJob";
        public static string PostTaskContinue = "continueJob";
        public static string PostTaskFailed = "failedJob";
        public static string PostTaskStop = "stopJob";
        public static string PostTask = "rending";
        public static string refreshJobList = "refreshJobList";
        public static string GetAmount = "billing/usageOfRender/syncConsumeOfPolicyB.do";
        public static string GetAccount = "billing/account/getByUserId.do";

        public static string tokenCheck = "pmanager/ssoauth?act=authtoken&appsid=&token=";//认证账户真伪
        public static string tokenCreate = "pmanager/api/accountcheck/getToken";///生成token

        public static string getUserM = "pmanager/api/people/bydm/";

        public static string byUserId = "billing/account/getByUserId.do";//获取用户余额
        public static string getUserInfo = "getUserInfo";
        public static string getAccountInfo = "user/getMoney";//余额校验

        public static string postDataType = "application/json";//提交任务

        /// <summary>
        /// 102400 bytes is 100 KiB.
        /// </summary>
        public static int Step = 102400; // 100k

        public static int zipSize = 50; //分为有效压缩文件的大小限制，以M为单位，超出这个标准的将转换到特殊的上传通道上传

        public static string[] analysisTypeList = new string[] { ".ma", ".mb", ".max" }; //分析的文件类型

        #endregion 用户认证协议

        #region 线程池

        /// <summary>
        /// The single shared pool instances. The download thread is looked up by name in downPool.
        /// </summary>
        public static ThreadPoolManage tpm = new ThreadPoolManage();

        public static DownloadPoolManage downPool = new DownloadPoolManage();

        #endregion 线程池

        public static string ziptype = ".zip";

        public static int filesize = 10000; //文件大小等级

        public static string zipdic = "un"; //解压目录

        /// <summary>
        /// Ends with a backslash so a file name can be appended directly.
        /// </summary>
        public static string splitSavePathWindows = "C:\\DeadlineRepository7\\upload\\"; //压缩包存储文件夹

        /// <summary>
        /// Backslash forms are for local Windows paths and slash forms for URL paths. downSplit2
        /// builds zipFileTo in the download thread, and downSplitf builds its part URLs.
        /// </summary>
        public static string downSplit = "\\downSplit";

        public static string downSplit2 = "/downSplit";

        public static string prdownSplit = "\\prdownSplit";

        public static string prdownSplit2 = "/prdownSplit";

        public static string downSplitf = "/downSplit";

        /// <summary>
        /// Archive names follow the same pairing: each backslash path has a slash counterpart.
        /// </summary>
        public static string output = "\\all.tar.gz";

        public static string output2 = "/output/all.tar.gz";

        public static string proutput = "\\output_pre\\pre_all.tar.gz";

        public static string proutput2 = "/output_pre/pre_all.tar.gz";

        public static string isExit = "插件找到";

        public static string isnotExit = "插件未找到";

        /// <summary>
        /// Both end with a backslash so a task id can be appended directly; pypath carries
        /// separators at both ends.
        /// </summary>
        public static string localhostDown = "localhostDown\\";

        public static string localhostprDown = "localhostprDown\\";

        public static string pypath = "\\py\\";

        public static string matype = ".ma";

        public static string mbtype = ".mb";

        public static string log = "log";
        public static string analysis = "analysis.log";
        public static string applications = "applications.conf";
        public static string settings = "settings.conf"; //maya配置

        /// <summary>
        /// Each entry is a plug-in name and a version separated by one space.
        /// </summary>
        public static string[] PlugIn = new string[]{"vrayformaya 3.10.01",
  "vrayformaya 3.05.03",
  "yeti 1.3.14",
  "shaveNode 1.1",
  "mtoa 1.0.0.1",
  "mtoa 1.1.0.3",
  "mtoa 1.1.0.4",
  "mtoa 1.2.1.0",
  "mtoa 1.2.3.1",
  "mtoa 1.2.4.0",
  "mtoa 1.2.4.3"
}; //插件类型

        public static string[] Version = new string[] { "2012", "2013", "2014" };

        /// <summary>
        /// Both dictionaries start empty.
        /// </summary>
        public static Dictionary<string, string> PlugIndt = new Dictionary<string, string>();

        public static Dictionary<string, string> Versiondt = new Dictionary<string, string>();

        /// <summary>
        /// An untyped Hashtable: keys and values come back as object and must be cast by readers.
        /// </summary>
        public static Hashtable serverPlugins = new Hashtable();

        public static PluginsJsonM pjm = new PluginsJsonM();

        /// <summary>
        /// Node count for a task (taskm.slaves), held as text and converted with Convert.ToInt32 where used.
        /// </summary>
        public static string cpuCount = "5";

        public static string Plug_select = string.Empty;

        public static string Plug_content = string.Empty;

        public static ExePinworkM epm = new ExePinworkM();
    }
}
