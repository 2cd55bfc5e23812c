using RenderClient.com;
using System;
using System.Collections.Generic;

namespace RenderClient
{
    /// <summary>
    /// Download threads keyed by ThrendName; Find returns the first match, so with duplicate names
    /// only the first entry is acted on.
    /// </summary>
    public class DownloadPoolManage
    {

      

        List<DwonThrendCurrent> threndList = new List<DwonThrendCurrent>();
        public List<DwonThrendCurrent> ThrendList
        {
            get { return threndList; }
            set { threndList = value; }
        }

        /// <summary>
        /// Only drops the entry from the list; the thread itself is not stopped.
        /// </summary>
        public void DeleteTread(string name)
        {

            DwonThrendCurrent tThrend = threndList.Find(b => b.ThrendName == name);
            if (tThrend != null)
                threndList.Remove(tThrend);

        }

        /// <summary>
        /// 挂起线程
        /// </summary>
        public bool SuspendTread(string name)
        {
            try
            {
                DwonThrendCurrent tThrend = threndList.Find(b => b.ThrendName == name);
                if (tThrend != null) { tThrend.IsDownloading = false; }
                if (tThrend != null && tThrend.ThreadState !=  System.Threading.ThreadState.Stopped) { tThrend.SuspendTread(); }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLockLog("暂停挂起发生异常:"+ ex.Message, true);
            }
            // Returns false in every case.
            return false;
        }

        public string CheckThreadState(string name)
        {

            DwonThrendCurrent tThrend = threndList.Find(b => b.ThrendName == name);
            if (tThrend != null) { return tThrend.ThreadState.ToString ();  }

            // An unknown name gives an empty string rather than a state name.
            return string.Empty;
        }

        public DwonThrendCurrent ResumeTread(string name)
        {
            DwonThrendCurrent tThrend = threndList.Find(b => b.ThrendName == name);
            if (tThrend != null && (tThrend.ThreadState & System.Threading.ThreadState.Suspended) != 0) { tThrend.ResumeTread(); }

            // Returns null when no entry has that name.
            return tThrend;
        }

       
    }
}
