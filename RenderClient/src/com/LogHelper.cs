/*
 * Appends timestamped message blocks to one text file per day in the app folder under the startup
 * path. A static lock serialises writers within the process, and the enable argument lets callers
 * skip logging.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace RenderClient.com
{
    public class LogHelper
    {
        /// <summary>
        /// 开启日志记录
        /// </summary>
        public static bool OpenLog = true;

        static object fileLock = new object();

        public static void WriteLockLog(object message, bool enable)
        {
            if (!enable)
            {
                return;
            }
            lock (fileLock)
            {
                var path = Application.StartupPath + "\\app\\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // The file name is the current date in yyyyMMdd form, so entries written on the
                // same day go into the same file.
                path = path + "\\" + DateTime.Now.ToString("yyyyMMdd") + ".txt";
                StringBuilder sb = new StringBuilder();
                // The header carries a millisecond timestamp, and the footer and blank line
                // separate entries. A null message throws on ToString.
                sb.AppendLine("----------------------------" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "--------------------------");
                sb.AppendLine(message.ToString());
                sb.AppendLine("---------------------------------------------------------------------------------");
                sb.AppendLine();
                if (!File.Exists(path))
                {
                    File.Create(path).Close();
                }
                // The file is opened in append mode, so earlier entries are kept.
                FileStream stream = new FileStream(path, FileMode.Append, FileAccess.Write);
                StreamWriter writer = new StreamWriter(stream, System.Text.Encoding.Default);
                writer.Write(sb.ToString());
                writer.Close();
                writer.Dispose();
                stream.Close();
                stream.Dispose();
            }
        }
    }
}
