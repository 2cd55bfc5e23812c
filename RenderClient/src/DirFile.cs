/*
 * Empties a folder by deleting its direct children. A child whose attributes are exactly Archive
 * is deleted as a file, and one whose attributes are exactly Directory is deleted with everything
 * under it. A missing folder is a no-op. When a delete throws, the entry is opened and closed once
 * with shared read/write access, its three timestamps are set to one fixed value, and File.Delete
 * is tried again; a failure there is swallowed.
 */
using System;
using System.IO;

namespace RenderClient
{
    public class DirFile
    {
        //清空文件夹
        public static void DeleteFile(string path, bool recursive)
        {
            if (!Directory.Exists(path))
            {
                return;
            }
            var parent = new DirectoryInfo(path);
            foreach (FileSystemInfo entry in parent.GetFileSystemInfos())
            {
                try
                {
                    // This is an equality test, not a flag test: a file marked Archive plus
                    // ReadOnly or Hidden, or a directory with extra flags, matches neither branch
                    // and is left in place.
                    if (entry.Attributes == FileAttributes.Archive)
                    {
                        File.Delete(entry.FullName);
                    }
                    else if (entry.Attributes == FileAttributes.Directory)
                    {
                        System.IO.Directory.Delete(entry.FullName, true);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        //如果文件正在使用中，没有权限删除
                        FileStream fs = new FileStream(entry.FullName, FileMode.Open, FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
                        fs.Dispose();//释放文件流;

                       // All three timestamps get this one value before the second delete attempt.
                       DateTime d1 = new DateTime(2037, 1, 1, 0, 0, 0);
                            File.SetCreationTime(entry.FullName, d1);
                            File.SetLastAccessTime(entry.FullName, d1);
                            File.SetLastWriteTime(entry.FullName, d1);
                      

                        File.Delete(entry.FullName);//再删除
                    }
                    catch (Exception)
                    {
                        // A failure in this retry leaves the entry; the loop goes on with the
                        // others.
                    }
                }
            }
        }
    }
}
