/*
 * Runs one resumable chunked upload per background thread, started by the constructor. UpLoadFile
 * cuts the source into numbered chunk files unless the FileModel record already has a cursor, then
 * sends each chunk above the cursor through Upload_Tornado, which saves the cursor after every
 * accepted chunk. Finally it posts a completion message and cleans up. A failure sets the record's
 * state to "0". Instances share the threadparent list so RunControl can count running uploads.
 * UploadFiles, InitUploadPath and UploadedFeedback form a second path that sends whole files in
 * 512 KiB slices through CosCloud.
 */
using RenderClient.Module;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows;

namespace RenderClient
{
    public class ThreadCurrent
    {
        private Thread currentThread;
        private Ef fileinfo;
        private string threadName;
        /// <summary>
        /// The upload continues while this is true, which is its initial value. Setting IsStop to
        /// false makes UpLoadFile return before the next chunk, leaving the cursor for a later
        /// resume.
        /// </summary>
        private bool isStop = true;
        public bool IsStop { get => isStop; set => isStop = value; }
        /// <summary>
        /// 停止当前线程
        /// </summary>
        public void DeleteThread()
        {
            if (currentThread != null)
            {
                // Abort ends the upload through ThreadAbortException. UpLoadFile and Threadrun
                // both catch it and set the record's state back to "0".
                currentThread.Abort();
                currentThread.DisableComObjectEagerCleanup();
            }
        }
        /// <summary>
        /// 暂停线程
        /// </summary>
        public void SuspendThread()
        {
            if (currentThread != null)
            {
                currentThread.Suspend();
            }
        }
        public void ResumeThread()
        {
            if (currentThread != null)
            {
                currentThread.Resume();
            }
        }
        private List<ThreadCurrent> threadparent = new List<ThreadCurrent>();
        public void Start()
        {
        }
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="name"></param>
        /// <param name="ef"></param>
        /// <param name="parent"></param>
        public ThreadCurrent(string name, Ef ef, List<ThreadCurrent> parent)
        {
            // All fields are set before Start because the thread runs at once and reads them.
            // isStop is already true from its initializer, so the upload begins right away. As a
            // background thread, it does not keep the process alive.
            threadparent = parent;
            fileinfo = ef;
            currentThread = new Thread(new ParameterizedThreadStart(Threadrun));
            currentThread.Name = name;
            threadName = name;
            currentThread.IsBackground = true;
            currentThread.Start(ef);
        }
        /// <summary>
        /// 函数执行上传
        /// </summary>
        /// <param name="message"></param>
        public void Threadrun(object message)
        {
            // This catch is reached by the ThreadAbortException, which the runtime raises again at
            // the end of UpLoadFile's catch, or by a failure inside that catch.
            Ef ef = (Ef)message;
            try
            {
                UpLoadFile(ref ef);
            }
            catch (Exception)
            {
                FileModel fl = new FileModel();
                fl.UpdateStart(ef.saveName, "0",ef.fxbegin);
            }
        }
        public Thread CurrentThread { get => currentThread; set => currentThread = value; }
        public Ef Fileinfo { get => fileinfo; set => fileinfo = value; }
        private void showmessage(object message)
        {
            Ef ef = (Ef)message;
            Console.WriteLine(message);
        }
        public string ThreadName { get => threadName; set => threadName = value; }
        /// <summary>
        /// 线程状态
        /// </summary>
        public System.Threading.ThreadState ThreadState { get => currentThread.ThreadState; }
        public List<ThreadCurrent> Threadparent { get => threadparent; set => threadparent = value; }

        public int RunControl()
        {
            int num = 0;
            foreach (ThreadCurrent item in threadparent)
            {
                // Masking out Background counts only threads whose state is exactly Running.
                // Background|Running counts, while Background|WaitSleepJoin or a suspended thread
                // does not. The list may include this instance.
                if ((item.ThreadState & ~System.Threading.ThreadState.Background) == System.Threading.ThreadState.Running)
                {
                    num++;
                }
            }
            return num;
        }
        /// <summary>
        /// 上传数据
        /// </summary>
        /// <param name="ef">上传任务信息</param>
        private bool UpLoadFile(ref Ef ef)
        {
            try
            {
                // constValue.filesize is multiplied by 1024 to get the chunk size in bytes.
                int filesize = constValue.filesize * 1024;
                FileModel fm = new FileModel();
                fm.Filename = ef.saveName;
                fm.fxbegin = ef.fxbegin;
                DataTable dt = fm.SelectCurrent();
                // The file is split only when a record exists and has no cursor yet; on a resume,
                // the chunk files from the first attempt are reused. With no record at all nothing
                // is split, and the later GetFiles on a missing folder throws into the catch.
                if (dt.Rows.Count > 0 && string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["curentline"])))
                {   //开始执行分割文件
                    FileStream pFileStream = new FileStream(ef.fileNamePath, FileMode.Open);//ddd文件为要分割的文件
                    BinaryReader reader = new BinaryReader(pFileStream);
                    byte[] buffer;
                    // With 1 MiB chunks, a 2.5 MiB file gives 2 + 1 = 3 parts, the last one short.
                    // An exact 2 MiB file gives 2 + 1 − 1 = 2 parts.
                    int partCount = (int)(pFileStream.Length / filesize) + 1; //partCount为该文件被分后的份数
                    if (pFileStream.Length % filesize == 0)     //当文件大小正好为块大小的整倍数时 不多分一份
                    {
                        partCount--;
                    }
                    //必须要执行。不执行会导致服务器存储文件错误。分割的文件必须存放到文本件文件夹 缓存文件
                    string[] nameParts = ef.fileNamePath.Split('.');
                    //判断文件切割后的保存路径文件夹
                    if (Directory.Exists(ef.splitSavePath))
                    {
                        // Old chunks are removed first, because every file in this folder is sent
                        // and a leftover higher-numbered chunk would go along.
                        DirFile.DeleteFile(ef.splitSavePath, true);
                    }

                    if (!Directory.Exists(ef.splitSavePath))
                    {
                        Directory.CreateDirectory(ef.splitSavePath);
                    }
                    for (int i = 1; i <= partCount; i++)//partCount为该文件分割后生成文件的数量
                    {
                        // A chunk's name is its 1-based index, padded with zeros to PadLeftFile
                        // digits, plus the text after the last dot of the source path. For
                        // example, a .zip source with PadLeftFile 4 gives 0003.zip. This numeric
                        // name is what the cursor is compared against.
                        FileStream fileStream = new FileStream(ef.splitSavePath + "\\" + i.ToString().PadLeft(constValue.PadLeftFile, '0') + "." + nameParts[nameParts.Length - 1], FileMode.OpenOrCreate);
                        BinaryWriter writer = new BinaryWriter(fileStream);
                        buffer = reader.ReadBytes(filesize);
                        writer.Write(buffer);
                        writer.Close();
                        fileStream.Close();
                    }
                    reader.Close();
                    pFileStream.Close();
                }

                DirectoryInfo dir = new DirectoryInfo(ef.splitSavePath);

                fm.Filename = ef.saveName;
                fm.Start = constValue.UploadStart.uploadEnd;
                fm.Md5 = "1aa";
                fm.fxbegin = ef.fxbegin;
                int beginFrom = 0;
                // beginFrom is the last chunk number the server accepted, and only chunks with a
                // larger number are sent. For example, cursor 3 resumes at 0004.
                if (dt.Rows.Count > 0 && !string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["curentline"])))
                {
                    beginFrom = Convert.ToInt32(dt.Rows[0]["curentline"]);
                }
                foreach (FileInfo childfile in dir.GetFiles())
                {
                    string extension = Path.GetExtension(childfile.Name);
                    if (Convert.ToInt32(childfile.Name.Replace(extension, "")) > beginFrom)
                    {
                        // Returning here skips the catch, so the record keeps its uploading state
                        // and cursor.
                        if (isStop == false)
                        {   //判断是否暂停
                            return false;
                        }
                        //执行上传功能
                        string reply = Upload_Tornado(ef, ef.address, childfile.FullName, childfile.Name, dir.GetFiles().Length);
                        // Any reply other than ok makes Upload_Tornado return constValue.err. Both
                        // that and an empty reply end the upload through the catch.
                        if (reply.Equals(constValue.err) || string.IsNullOrEmpty(reply))
                        {
                            throw new Exception("服务器连接失败");
                        }
                    }
                }
                HttpRequest hr = new HttpRequest();
                NameValueCollection form = new NameValueCollection();
                // After the last chunk, the server is told the file is complete. Only the reply ok
                // removes the chunk folder, marks the record ended and deletes the file named in
                // the record's path column.
                form.Add("serverSavePath", ef.serverSavePath);
                form.Add("fileName", ef.saveName);
                form.Add("userId", constValue.usrm.LIST.People.id);
                string message = hr.NewPostMessage(ef.PostMessage, form);
                if (message.Equals("ok"))
                {
                    //上传成功清空游标

                    if (Directory.Exists(dir.FullName))
                    {
                        DirFile.DeleteFile(dir.FullName, true);
                    }

                    fm.Filename = ef.saveName;
                    fm.Start = constValue.UploadStart.uploadEnd;
                    fm.Md5 = "1aa";
                    fm.fxbegin = ef.fxbegin;
                    fm.UpdateEnd();
                    DataTable fmDt = fm.SelectAllCol();
                    if (fmDt.Rows.Count > 0 && !string.IsNullOrEmpty(Convert.ToString(fmDt.Rows[0]["path"])))
                    {
                        if (File.Exists(Convert.ToString(fmDt.Rows[0]["path"])))
                        {
                            File.Delete(Convert.ToString(fmDt.Rows[0]["path"]));
                        }
                    }
                }
                else
                {
                    // Any other reply fails the upload through the catch and leaves the chunk
                    // files in place.
                    throw new Exception("服务器连接失败");
                }
                return true;
            }
            catch (Exception e)
            {
                // Every failure except a stop through IsStop resets the state to "0", so the
                // record no longer carries the uploading state "1" set by ComMethods.UpLoadFile.
                FileModel fl = new FileModel();
                fl.UpdateStart(ef.saveName, "0",ef.fxbegin);
                // 删除时 DeleteThread 中止线程，不是错误，不提示
                if (!(e is ThreadAbortException)) MessageBox.Show(e.Message);
                return false;
            }
        }
        /// <summary>
        /// 文件分片上传
        /// </summary>
        /// <param name="cc"></param>
        /// <param name="bucketName"></param>
        /// <param name="ef"></param>
        /// <param name="uploadInfo"></param>
        public void UploadFiles(CosCloud cc, string bucketName, Ef ef, Hashtable uploadInfo)
        {

            // Second upload path, in which the cursor is an index into the source folder's file
            // list. When the server reports status "0" for the main file, it is sent whole in 512
            // KiB slices to cos_folder/saveName and the cursor is set to 0. Then each other file
            // in that folder, from index beginFrom on, gets its own entry via InitUploadPath under
            // the main fileid; after each slice upload the cursor becomes i + 1.
            FileModel fm = new FileModel();
            fm.Filename = ef.saveName;
            fm.fxbegin = ef.fxbegin;
            DataTable dt = fm.SelectCurrent();
            int beginFrom = 0;
            if (dt.Rows.Count > 0 && !string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["curentline"])))
            {
                beginFrom = Convert.ToInt32(dt.Rows[0]["curentline"]);
            }
            FileInfo file = new FileInfo(ef.fileNamePath);
            DirectoryInfo rootfile = new DirectoryInfo(file.DirectoryName);
            string name = ef.saveName;
            if (Convert.ToString(uploadInfo["status"]).Equals("0"))
            {
                cc.SliceUploadFile(bucketName, Convert.ToString(uploadInfo["cos_folder"]) + "/" + name, ef.fileNamePath, 1024 * 512);
                /*如果上面成功就回告服务器*/
                if (UploadedFeedback(uploadInfo, 1, name))
                {
                    //更新游标，如果上传成功更新
                    UpdateCurrent(ef, rootfile.GetFiles().Length, 0);
                }
            }
            for (int i = beginFrom; i < rootfile.GetFiles().Length; i++)
            {
                FileInfo child = rootfile.GetFiles()[i];
                // Only the exact lowercase extension .mb is skipped; .MB is not.
                if (child.Extension.Equals(".mb"))
                {
                    continue;
                }
                Hashtable childUploadInfo = InitUploadPath(bucketName, child.FullName, Convert.ToString(uploadInfo["fileid"]));
                if (Convert.ToString(childUploadInfo["status"]).Equals("0"))
                {
                    cc.SliceUploadFile(bucketName, Convert.ToString(childUploadInfo["cos_folder"]) + "/" + child.Name, child.FullName, 1024 * 512);
                    if (UploadedFeedback(childUploadInfo, 1, child.FullName))
                    {
                        UpdateCurrent(ef, rootfile.GetFiles().Length, i + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a cursor row for the file with the count and position, and returns ef unchanged.
        /// </summary>
        private static Ef UpdateCurrent(Ef ef, int count, int current)
        {
            //更新游标，如果上传成功更新
            FileModel fmChild = new FileModel();
            fmChild.Filename = ef.saveName;
            fmChild.Splitlen = count;
            fmChild.CurrentLine = current;
            fmChild.Start = constValue.UploadStart.UploadIng;
            fmChild.Md5 = "1aa";
            fmChild.fxbegin = ef.fxbegin;
            fmChild.Insert();
            return ef;
        }

        /// <summary>
        /// 分段上传成功回告
        /// </summary>
        /// <param name="uploadInfo"></param>
        /// <param name="main"></param>
        /// <param name="filename"></param>
        public bool UploadedFeedback(Hashtable uploadInfo, int main, string filename)
        {
            // Reports a finished file by fileid and filename, with the session headers. The result
            // is true whenever Execute returns, whatever the reply holds, so UploadFiles advances
            // the cursor after each sent file.
            ComMethods cm = new ComMethods();
            var client = new RestSharp.RestClient("http://api.cloudrender.example/api.php/teltebex/storage/uploadedfeedback");
            var request = new RestSharp.RestRequest(RestSharp.Method.POST);
            Hashtable ht = new Hashtable();
            ht.Add("fileid", Convert.ToString(uploadInfo["fileid"]));
            ht.Add("filename", filename);
            request.AddParameter("ss", cm.ScriptSerialize(ht), RestSharp.ParameterType.RequestBody);
            request.AddHeader("token", UserMcs.token);
            request.AddHeader("userid", UserMcs.userId);
            RestSharp.IRestResponse response = client.Execute(request);
            string content = response.Content;
            return true;
        }
        /// <summary>
        /// 上传文件前获取上传串
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="localPath"></param>
        /// <param name="fileid"></param>
        public static Hashtable InitUploadPath(string bucketName, string localPath, string fileid = "")
        {
            // Registers a local file before it is sent. The body carries its name, its extension
            // without the dot, its size in bytes and the hash from SHA1.GetSHA1, plus projectid
            // only when fileid is not empty. The parsed reply supplies status, cos_folder and
            // fileid to UploadFiles, and an unreadable reply gives null.
            ComMethods cm = new ComMethods();
            var client = new RestSharp.RestClient("http://api.cloudrender.example/api.php/teltebex/storage/upload");
            var request = new RestSharp.RestRequest(RestSharp.Method.POST);
            string hashResult = SHA1.GetSHA1(localPath);
            Hashtable ht = new Hashtable();
            FileInfo file = new FileInfo(localPath);
            ht.Add("filename", file.Name);
            ht.Add("filetype", file.Extension.TrimStart('.'));
            ht.Add("filesize", file.Length);
            ht.Add("filesha1", hashResult);
            if (!string.IsNullOrEmpty(fileid))
            {
                ht.Add("projectid", fileid);
            }
            request.AddParameter("sss", cm.ScriptSerialize(ht), RestSharp.ParameterType.RequestBody);
            request.AddHeader("token", UserMcs.token);
            request.AddHeader("userid", UserMcs.userId);
            RestSharp.IRestResponse response = client.Execute(request);
            return cm.ScriptDeserialize<Hashtable>(response.Content);
        }

        /// <summary>
        /// 上传数据
        /// </summary>
        /// <param name="ef">上传任务信息</param>
        /// <param name="address">服务器路径</param>
        /// <param name="fileNamePath">文件存放路径</param>
        /// <param name="saveName">文件名称</param>
        /// <param name="fileLen">文件多少片数据</param>
        private string Upload_Tornado(Ef ef, string address, string fileNamePath, string saveName, int fileLen)
        {
            string result = "";
            // The chunk is sent as form field file with content type application/zip, together
            // with serverSavePath and userId.
            using (FileStream fileStream = System.IO.File.Open(fileNamePath, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite))
            {
                try
                {
                    UploadFile[] files = new UploadFile[]
                    {
                    new UploadFile
                    {
                        Name = "file",
                        Filename = saveName,///传过去的名称
                        ContentType = "application/zip",
                        Stream = fileStream
                    }
                    };

                    NameValueCollection form = new NameValueCollection();
                    form.Add("serverSavePath", ef.serverSavePath);
                    form.Add("userId", constValue.usrm.LIST.People.id);
                    HttpRequest hr = new HttpRequest();
                    string message = hr.UploadFiles(address, files, form);
                    // After each accepted chunk a cursor row is inserted. CurrentLine is the chunk
                    // number taken from its name, so 0004.zip gives 4, and Splitlen is the chunk
                    // count. A chunk name without the .zip ending is not a number and throws
                    // FormatException.
                    if (message == "ok")
                    {
                        /***
                     * 每上传一片保存游标
                     */
                        FileModel fm = new FileModel();
                        fm.Filename = ef.saveName;
                        fm.Splitlen = fileLen;
                        fm.CurrentLine = Convert.ToInt32(saveName.Replace(".zip", ""));
                        fm.Start = constValue.UploadStart.UploadIng;
                        fm.Md5 = "1aa";
                        fm.fxbegin = ef.fxbegin;
                        fm.Insert();
                        result = "ok";
                    }
                    else
                    {
                        // Any reply other than ok returns constValue.err, which UpLoadFile treats
                        // as a failed connection.
                        result = constValue.err;
                    }

                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    fileStream.Close();
                }
            }
            return result;

        }




    }
}
