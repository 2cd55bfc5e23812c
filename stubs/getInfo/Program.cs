// getInfo.exe: the program that the client starts as py\dist\getInfo.exe "<scene>" "<outdir>"
// before it analyses a Maya scene. It hands the scene to the project's own getinfo class
// (RenderClient\src\getinfo.cs, compiled in here), which reads the version and the required
// plugins of a .ma or .mb file and writes <outdir>\applications.conf. It does nothing else.
using System;

namespace RenderClient
{
    /// <summary>
    /// The three names that getinfo takes from the client's constValue, with the same values.
    /// </summary>
    public class constValue
    {
        public static string matype = ".ma";
        public static string mbtype = ".mb";
        public static string applications = "applications.conf";
    }

    public class Program
    {
        /// <summary>
        /// args[0] = 场景文件, args[1] = 输出目录
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: getInfo.exe \"<scene>\" \"<outdir>\"");
                return 1;
            }
            var app = new getinfo().getApplication(args[0], args[1]);
            Console.WriteLine(args[0] + ": appVersion " + app.appVersion + ", " + app.plugins.Count + " plugin(s)");
            return 0;
        }
    }
}
