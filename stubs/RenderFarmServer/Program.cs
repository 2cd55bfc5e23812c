// Console entry of RenderFarmServer, the stand-in for the render farm's servers (see FarmServer.cs).
// RenderFarmServer.exe [port] [--update <version>]: listens on http://127.0.0.1:<port>/ (default
// 5080, as Config.ini names it) with its files in FarmData beside the program; jobs render for
// 5 seconds. --update offers that version to the client's update check.
using System;
using System.IO;
using System.Threading;

namespace RenderFarmServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 5080;
            string update = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--update" && i + 1 < args.Length)
                {
                    update = args[++i];
                }
                else
                {
                    port = int.Parse(args[i]);
                }
            }
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FarmData");
            FarmServer server = new FarmServer(port, folder, 5) { UpdateVersion = update };
            server.Start();
            Console.WriteLine("RenderFarmServer (a stand-in for the render farm) on " + server.BaseUrl + ", files in " + server.Folder + (update == null ? "" : ", offering update " + update));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
