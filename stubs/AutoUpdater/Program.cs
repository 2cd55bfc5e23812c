// Stand-in for AutoUpdater.exe, the updater that sits beside RenderClient.exe. The client does not
// start it: after its own update check (and after applying an update) it loads this file and calls
// Lorrario.AutoUpdater.Updater.CheckUpdateStatus(auto) on an instance, by reflection. The
// stand-in checks the update status of the program folder it lies in: the installed version in
// UpdateAppVersion.txt, and whether the update folder ..\UpdateApp\temp, which the client removes
// once it has copied an update, is still there. It appends that as one line to AutoUpdater.log in
// the program folder and prints it. It downloads, copies and shows nothing.
using System;
using System.IO;
using System.Reflection;

namespace Lorrario.AutoUpdater
{
    public class Updater
    {
        /// <summary>
        /// 检查升级状态并记录
        /// </summary>
        /// <param name="auto">是否自动执行</param>
        public void CheckUpdateStatus(bool auto)
        {
            string appDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string versionPath = Path.Combine(appDir, "UpdateAppVersion.txt");
            string version = File.Exists(versionPath) ? File.ReadAllText(versionPath).Trim() : "none";
            string tempDir = Path.Combine(Path.GetDirectoryName(appDir), "UpdateApp", "temp");
            string status = Directory.Exists(tempDir) ? "unfinished" : "complete";
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " auto=" + auto + " version=" + version + " status=" + status;
            File.AppendAllText(Path.Combine(appDir, "AutoUpdater.log"), line + Environment.NewLine);
            Console.WriteLine(line);
        }

        /// <summary>
        /// 直接运行时：AutoUpdater.exe [true|false]
        /// </summary>
        public static void Main(string[] args)
        {
            new Updater().CheckUpdateStatus(args.Length > 0 && args[0].ToLower() == "true");
        }
    }
}
