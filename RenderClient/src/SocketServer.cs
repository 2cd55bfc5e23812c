using RenderClient.Module;
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace RenderClient
{
    /// <summary>
    /// 本地场景接收服务. A second start of RenderClient (App.ExitExeSend) hands its scene over on
    /// 127.0.0.1:8885: the listener greets the client, reads "type username password filepath"
    /// and queues the scene for analysis in the logged-in user's database.
    /// </summary>
    public static class SocketServer
    {
        /// <summary>
        /// 开始监听, on constValue.serverSocket.
        /// </summary>
        public static void Start()
        {
            constValue.serverSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            constValue.serverSocket.Bind(new IPEndPoint(IPAddress.Parse("127.0.0.1"), 8885));
            constValue.serverSocket.Listen(10);
            Thread listen = new Thread(Listen);
            listen.IsBackground = true;
            listen.Start(constValue.serverSocket);
        }

        /// <summary>
        /// 停止监听
        /// </summary>
        public static void Stop()
        {
            if (constValue.serverSocket != null)
            {
                constValue.serverSocket.Close();
                constValue.serverSocket = null;
            }
        }

        private static void Listen(object server)
        {
            try
            {
                while (true)
                {
                    using (Socket client = ((Socket)server).Accept())
                    {
                        Receive(client);
                    }
                }
            }
            catch (Exception)
            {
                // The socket was closed with the program.
            }
        }

        /// <summary>
        /// 接收场景 from a client that speaks as App.ExitExeSend does.
        /// </summary>
        public static void Receive(Socket client)
        {
            client.Send(Encoding.ASCII.GetBytes("ok"));
            byte[] buffer = new byte[1024];
            int length = client.Receive(buffer);
            string[] fields = Encoding.UTF8.GetString(buffer, 0, length).Split(new char[] { ' ' }, 4);
            if (fields.Length == 4)
            {
                Queue(fields[0], fields[3]);
            }
        }

        /// <summary>
        /// 场景排队分析: the row gets start "-2", the code that the analysis page's timer picks up
        /// for analysis. An empty path queues nothing.
        /// </summary>
        public static void Queue(string type, string filepath)
        {
            if (string.IsNullOrEmpty(filepath))
            {
                return;
            }
            Hashtable ht = new Hashtable();
            ht["type"] = type;
            ht["filepath"] = filepath;
            ht["fileName"] = Path.GetFileName(filepath);
            ht["start"] = "-2";
            new ApplicationM().SocketInsert(ht);
        }
    }
}
