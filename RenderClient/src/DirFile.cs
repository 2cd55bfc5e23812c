using System;
using System.IO;

namespace RenderClient
{
    /// <summary>
    /// Removes the contents of a folder but keeps the folder itself; a missing folder is ignored.
    /// </summary>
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
            foreach (FileSystemInfo d in parent.GetFileSystemInfos())
            {
                try
                {
                    // Attributes are compared for equality, so only entries whose attributes are
                    // exactly Archive or exactly Directory are deleted; others stay.
                    if (d.Attributes == FileAttributes.Archive)
                    {
                        File.Delete(d.FullName);
                    }
                    else if (d.Attributes == FileAttributes.Directory)
                    {
                        System.IO.Directory.Delete(d.FullName, true);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        //如果文件正在使用中，没有权限删除
                        FileStream fs = new FileStream(d.FullName, FileMode.Open, FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
                        fs.Dispose();//释放文件流;

                       DateTime d1 = new DateTime(2037, 1, 1, 0, 0, 0);
                            File.SetCreationTime(d.FullName, d1);
                            File.SetLastAccessTime(d.FullName, d1);
                            File.SetLastWriteTime(d.FullName, d1);
                      

                        File.Delete(d.FullName);//再删除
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
