// Stand-in for py\dist\analize.exe, the first step of the client's 3ds Max scene analysis, started
// as analize.exe "<scene>" 1 "<outdir>". The real program reads the 3ds Max version a .max scene
// was saved with; that needs the host, so this stand-in reports the fixed version MaxVersion
// (2014) for every scene that exists. It writes <outdir>\settings.conf with appVersion and
// realAppVersion only (gb2312, as DmaxScript reads it); 3dsmax.exe writes the full file later.
// It reads nothing else and starts nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;

namespace RenderClient.StandIns
{
    public class Program
    {
        /// <summary>
        /// 不启动3ds Max就无法读出场景的版本，这里固定为2014
        /// </summary>
        public const string MaxVersion = "2014";

        /// <summary>
        /// args[0] = 场景文件, args[1] = 1, args[2] = 输出目录
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 3 || !File.Exists(args[0]))
            {
                Console.WriteLine("usage: analize.exe \"<existing scene>\" 1 \"<outdir>\"");
                return 1;
            }
            var settings = new Dictionary<string, object>();
            settings["appVersion"] = MaxVersion;
            settings["realAppVersion"] = MaxVersion;
            string json = new JavaScriptSerializer().Serialize(settings);
            File.WriteAllBytes(Path.Combine(args[2], "settings.conf"), Encoding.GetEncoding("gb2312").GetBytes(json));
            Console.WriteLine(Path.GetFileName(args[0]) + ": 3ds Max " + MaxVersion);
            return 0;
        }
    }
}
