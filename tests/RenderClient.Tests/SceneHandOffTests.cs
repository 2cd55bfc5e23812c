/*
 * Checks that a scene path sent to the started SocketServer over local TCP port 8885 ends up
 * queued for analysis, with its path, file name and type split out. The test creates a fresh user
 * database, starts the server, sends messages as a second start would, polls the queue, and stops
 * the server in finally even when an assertion fails.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using RenderClient.Module;
using Xunit;

namespace RenderClient.Tests
{
    public class SceneHandOffTests
    {
        /// <summary>
        /// A second start hands its scene over as App.ExitExeSend does: it waits for the
        /// listener's greeting, then sends "type username password filepath".
        /// </summary>
        private static void SendAsSecondStart(string message)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", 8885))
            {
                NetworkStream stream = client.GetStream();
                // Requires at least one byte of greeting before writing, so the message is only
                // sent after the listener has answered.
                Assert.True(stream.Read(new byte[1024], 0, 1024) > 0);
                byte[] bytes = Encoding.UTF8.GetBytes(message);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        private static List<FileM> WaitForQueue()
        {
            List<FileM> queued = new List<FileM>();
            // Polls up to 50 times at 100 ms, about five seconds, stopping at the first non-empty
            // result; otherwise returns an empty list.
            for (int i = 0; i < 50 && queued.Count == 0; i++)
            {
                Thread.Sleep(100);
                queued = new ScenariosAnalysisFileM().Select("-2", 10);
            }
            return queued;
        }

        [Fact]
        public void SceneOfASecondStartIsQueuedForAnalysis()
        {
            TestDb.NewUser();
            SocketServer.Start();
            try
            {
                // The path holds a space and non-ASCII characters, so the test expects it to stay
                // whole after splitting and UTF-8 transfer.
                SendAsSecondStart("1 user secret /scenes/镜头 my shot.max");

                List<FileM> queued = WaitForQueue();
                Assert.Single(queued);
                Assert.Equal("/scenes/镜头 my shot.max", queued[0].fxfile);
                Assert.Equal("镜头 my shot.max", queued[0].filename);
                Assert.Equal("1", queued[0].type);

                // A start without a scene hands over nothing.
                SendAsSecondStart("   ");
                // There is no change to poll for here, so a fixed wait gives the server time
                // before checking the count is still one.
                Thread.Sleep(300);
                Assert.Single(new ScenariosAnalysisFileM().Select("-2", 10));
            }
            finally
            {
                SocketServer.Stop();
            }
        }
    }
}
