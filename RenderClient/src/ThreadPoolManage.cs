using RenderClient.Module;
using System.Collections.Generic;

namespace RenderClient
{
    /// <summary>
    /// 用于管理线程操作
    /// </summary>
    public class ThreadPoolManage
    {
        /// <summary>
        /// 记录有效线程列表
        /// </summary>
        private List<ThreadCurrent> threadList = new List<ThreadCurrent>();
        /// <summary>
        /// The setter replaces the whole list; the lookups below only see the current list.
        /// </summary>
        public List<ThreadCurrent> ThreadList
        {
            get { return threadList; }
            set { threadList = value; }
        }

        /// <summary>
        /// 根据线程名称删除线程
        /// </summary>
        /// <param name="name">线程名称</param>
        public void DeleteThread(string name,string fxbegin)
        {
            // Entries are keyed by name and fxbegin joined, e.g. "a.max" and "1" match "a.max1".
            // Only the first match is removed.
            ThreadCurrent thread = threadList.Find(t =>
            {
                return t.ThreadName == name + fxbegin;
            });
            //判断线程是否存在如果存在将线程从线程池的列表中删除
            if (thread != null)
            {
                // A suspended thread must be resumed before it can be aborted; Join waits until it
                // has let go of its part file, so the caller can remove the files.
                if ((thread.ThreadState & System.Threading.ThreadState.Suspended) != 0)
                {
                    thread.ResumeThread();
                }
                thread.DeleteThread();
                thread.CurrentThread.Join();
                //从列表中删除记录
                threadList.Remove(thread);
            }
            // The stored thread record is deleted even when no matching entry was found.
            new FileModel { Filename = name, fxbegin = fxbegin }.Delete();
        }
        /// <summary>
        /// 根据线程名称暂停线程
        /// </summary>
        /// <param name="name">线程名称</param>
        public void SuspendThread(string name)
        {
            // Here the name must already be the full thread name; stopped threads are skipped.
            ThreadCurrent thread = threadList.Find(t =>
            {
                return t.ThreadName == name;
            });
            //判断线程是否存在如果存在将线程从暂停线程
            if (thread != null && thread.ThreadState != System.Threading.ThreadState.Stopped)
            {
                thread.SuspendThread();
            }
        }
        /// <summary>
        /// 根据线程名称重新开始线程
        /// </summary>
        /// <param name="name">线程名称</param>
        public void StartThread(string name)
        {
            ThreadCurrent thread = threadList.Find(t =>
            {
                return t.ThreadName == name;
            });
            //判断线程是否存在如果存在将线程恢复
            if (thread != null && thread.ThreadState != System.Threading.ThreadState.Stopped)
            {
                thread.ResumeThread();
            }
        }
        /// <summary>
        /// 根据线程名称恢复线程
        /// </summary>
        /// <param name="name">线程名称</param>
        public ThreadCurrent ResumeThread(string name)
        {
            ThreadCurrent thread = threadList.Find(t =>
            {
                return t.ThreadName == name;
            });
            //判断线程是否存在如果存在将线程恢复
            if (thread != null && thread.ThreadState != System.Threading.ThreadState.Stopped)
            {
                thread.ResumeThread();
            }
            // Returns the entry even when it is stopped, or null when no name matches.
            return thread;
        }
    }
}
