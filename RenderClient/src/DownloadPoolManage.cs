/*
 * Keeps the shared list of download threads and finds one by ThreadName in order to remove it,
 * suspend it, resume it or report its state as text.
 */
using RenderClient.com;
using System;
using System.Collections.Generic;

namespace RenderClient
{
    /// <summary>
    /// Download threads keyed by ThreadName; Find returns the first match, so with duplicate names
    /// only the first entry is acted on.
    /// </summary>
    public class DownloadPoolManage
    {

      

        List<DownThreadCurrent> threadList = new List<DownThreadCurrent>();
        public List<DownThreadCurrent> ThreadList
        {
            get { return threadList; }
            set { threadList = value; }
        }

        public void DeleteThread(string name)
        {

            // Removal only drops the entry from the list; the thread itself keeps running.
            DownThreadCurrent thread = threadList.Find(t => t.ThreadName == name);
            if (thread != null)
                threadList.Remove(thread);

        }

        /// <summary>
        /// 挂起线程
        /// </summary>
        public bool SuspendThread(string name)
        {
            try
            {
                DownThreadCurrent thread = threadList.Find(t => t.ThreadName == name);
                if (thread != null) { thread.IsDownloading = false; }
                // IsDownloading is cleared even if suspending fails. Stopped threads are skipped;
                // other states that Suspend rejects, such as Unstarted, throw and are logged.
                if (thread != null && thread.ThreadState !=  System.Threading.ThreadState.Stopped) { thread.SuspendThread(); }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLockLog("暂停挂起发生异常:"+ ex.Message, true);
            }
            // The result is false on every path, success included.
            return false;
        }

        public string CheckThreadState(string name)
        {

            DownThreadCurrent thread = threadList.Find(t => t.ThreadName == name);
            if (thread != null) { return thread.ThreadState.ToString ();  }

            // An unknown name gives an empty string; a known one gives its ThreadState flags as
            // text, e.g. Background, Suspended.
            return string.Empty;
        }

        public DownThreadCurrent ResumeThread(string name)
        {
            DownThreadCurrent thread = threadList.Find(t => t.ThreadName == name);
            // Resumes only when the Suspended flag is set; the entry, or null for an unknown name,
            // is returned either way.
            if (thread != null && (thread.ThreadState & System.Threading.ThreadState.Suspended) != 0) { thread.ResumeThread(); }

            return thread;
        }

       
    }
}
