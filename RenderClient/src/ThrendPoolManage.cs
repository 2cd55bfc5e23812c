using RenderClient.Module;
using System.Collections.Generic;

namespace RenderClient
{
    /// <summary>
    /// 用于管理线程操作
    /// </summary>
    public class ThrendPoolManage
    {
        /// <summary>
        /// 记录有效线程列表
        /// </summary>
        private List<ThrendCurrent> threndList = new List<ThrendCurrent>();
        /// <summary>
        /// The setter replaces the whole list; the lookups below only see the current list.
        /// </summary>
        public List<ThrendCurrent> ThrendList
        {
            get { return threndList; }
            set { threndList = value; }
        }

        /// <summary>
        /// 根据线程名称删除线程
        /// </summary>
        /// <param name="name">线程名称</param>
        public void DeleteTread(string name,string fxbegin)
        {
            // Entries are keyed by name and fxbegin joined, e.g. "a.max" and "1" match "a.max1".
            // Only the first match is removed.
            ThrendCurrent tc = threndList.Find(_ =>
            {
                return _.ThrendName == name + fxbegin;
            });
            //判断线程是否存在如果存在将线程从线程池的列表中删除
            if (tc != null)
            {
                // A suspended thread must be resumed before it can be aborted; Join waits until it
                // has let go of its part file, so the caller can remove the files.
                if ((tc.ThreadState & System.Threading.ThreadState.Suspended) != 0)
                {
                    tc.ResumeTread();
                }
                tc.DeleteTread();
                tc.CurrentThrend.Join();
                //从列表中删除记录
                threndList.Remove(tc);
            }
            // The stored thread record is deleted even when no matching entry was found.
            new FileModel { Filename = name, fxbegin = fxbegin }.DeleteTheard();
        }
        /// <summary>
        /// 根据线程名称暂停线程
        /// </summary>
        /// <param name="name">线程名称</param>
        public void SuspendTread(string name)
        {
            // Here the name must already be the full thread name; stopped threads are skipped.
            ThrendCurrent tc = threndList.Find(_ =>
            {
                return _.ThrendName == name;
            });
            //判断线程是否存在如果存在将线程从暂停线程
            if (tc != null && tc.ThreadState != System.Threading.ThreadState.Stopped)
            {
                tc.SuspendTread();
            }
        }
        /// <summary>
        /// 根据线程名称重新开始线程
        /// </summary>
        /// <param name="name">线程名称</param>
        public void StartTread(string name)
        {
            ThrendCurrent tc = threndList.Find(_ =>
            {
                return _.ThrendName == name;
            });
            //判断线程是否存在如果存在将线程恢复
            if (tc != null && tc.ThreadState != System.Threading.ThreadState.Stopped)
            {
                tc.ResumeTread();
            }
        }
        /// <summary>
        /// 根据线程名称恢复线程
        /// </summary>
        /// <param name="name">线程名称</param>
        public ThrendCurrent ResumeTread(string name)
        {
            ThrendCurrent tc = threndList.Find(_ =>
            {
                return _.ThrendName == name;
            });
            //判断线程是否存在如果存在将线程恢复
            if (tc != null && tc.ThreadState != System.Threading.ThreadState.Stopped)
            {
                tc.ResumeTread();
            }
            // Returns the entry even when it is stopped, or null when no name matches.
            return tc;
        }
    }
}
