// Stand-in for 3dsmax.exe, the 3ds Max host that the client runs (through maxms.exe) with its
// analysis script. The build puts it at stand-ins\3dsMax2014\3dsmax.exe, to be set as the path of
// the 3ds Max software setting; maxms.exe starts it as 3dsmax.exe "<scene>" "<script>" "<outdir>".
// Without the host neither the script (which it does not read) nor the scene's content can be run
// or read, so it reports only what it can: the scene's name, and the same fixed version as
// analize.exe (MaxVersion, 2014). It writes
//   <outdir>\settings.conf  the 3ds Max settings: no cameras, no plugins, and 3ds Max's defaults
//                           for a new scene (frames 0 to 100, 640*480),
//   <outdir>\analysis.log   one line: no referenced files were read,
// in gb2312 for 3ds Max 2012 and older and in UTF-8 otherwise, as ReadDmaxLog reads them.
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
        /// 不启动3ds Max就无法读出场景的版本，与analize.exe一样固定为2014
        /// </summary>
        public const string MaxVersion = "2014";

        /// <summary>
        /// args[0] = 场景文件, args[1] = 分析脚本, args[2] = 输出目录
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 3 || !File.Exists(args[0]))
            {
                Console.WriteLine("usage: 3dsmax.exe \"<existing scene>\" \"<script>\" \"<outdir>\"");
                return 1;
            }
            var settings = new Dictionary<string, object>();
            settings["renderCameras"] = new string[0];
            settings["otherCameras"] = new string[0];
            settings["resolution"] = "640*480";
            settings["appVersion"] = MaxVersion;
            settings["realAppVersion"] = MaxVersion;
            settings["plugins"] = new object[0];
            settings["frameRange"] = "0*100*1";
            settings["outputType"] = "";
            settings["VR_MissVRfile"] = "0";
            settings["dontRendImage"] = "0";

            var summary = new Dictionary<string, object>();
            summary["allFiles"] = 0;
            summary["missingFiles"] = 0;
            var analysis = new Dictionary<string, object>();
            analysis["global"] = summary;

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            Encoding encoding = Convert.ToInt32(MaxVersion) <= 2012 ? Encoding.GetEncoding("gb2312") : Encoding.UTF8;
            File.WriteAllBytes(Path.Combine(args[2], "settings.conf"), encoding.GetBytes(serializer.Serialize(settings)));
            File.WriteAllBytes(Path.Combine(args[2], "analysis.log"), encoding.GetBytes(serializer.Serialize(analysis)));
            Console.WriteLine(Path.GetFileName(args[0]) + ": 3ds Max " + MaxVersion + ", settings.conf and analysis.log written");
            return 0;
        }
    }
}
