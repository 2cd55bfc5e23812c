// Stand-in for py\dist\maxms.exe, which the client starts as
// maxms.exe "<3dsmax.exe>" "<scene>" "<script>" "<outdir>" to run the analysis script in 3ds Max.
// It starts the given 3dsmax.exe with "<scene>" "<script>" "<outdir>" (the arguments that the
// 3dsmax.exe stand-in takes), waits for it and returns its exit code. It writes nothing itself.
using System;
using System.Diagnostics;

namespace RenderClient.StandIns
{
    public class Program
    {
        /// <summary>
        /// args[0] = 3dsmax.exe, args[1] = 场景文件, args[2] = 分析脚本, args[3] = 输出目录
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("usage: maxms.exe \"<3dsmax.exe>\" \"<scene>\" \"<script>\" \"<outdir>\"");
                return 1;
            }
            var startInfo = new ProcessStartInfo(args[0], "\"" + args[1] + "\" \"" + args[2] + "\" \"" + args[3] + "\"");
            startInfo.UseShellExecute = false;
            using (Process proc = Process.Start(startInfo))
            {
                proc.WaitForExit();
                return proc.ExitCode;
            }
        }
    }
}
