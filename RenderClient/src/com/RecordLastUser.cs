/*
 * Stores and reads back a single user name in a text file at a path given to the constructor.
 * ReWriteFile overwrites the file with the name, and GetFileContent returns its first line. Both
 * go through CheckFile and return a fallback value instead of throwing.
 */
using System;
using System.IO;

namespace RenderClient.com
{
    /// <summary>
    /// 记录最后一次登录用户
    /// </summary>
    public class RecordLastUser
    {
        /// <summary>
        /// 用户
        /// </summary>
        public string UserName
        {
            get
            {
                return _userName;
            }

            set
            {
                _userName = value;
            }
        }

        /// <summary>
        /// 用户变量
        /// </summary>
        private string _userName = string.Empty;

        /// <summary>
        /// 文件地址
        /// </summary>
        private string _fileName = string.Empty;

        /// <summary>
        /// 检查信息合法
        /// </summary>
        private bool isLegal;
        /// <summary>
        /// 初始化用户及文件地址
        /// </summary>
        /// <param name="filePath"></param>
        public RecordLastUser(string filePath)
        {

            this._fileName = filePath;
            // CheckLegal runs only here, while _userName is still empty, so isLegal ends false for
            // every instance.
            this.CheckLegal();
        }
        /// <summary>
        /// 检查文件信息
        /// </summary>
        private void CheckLegal()
        {
            if (string.IsNullOrWhiteSpace(_userName) || string.IsNullOrWhiteSpace(_fileName))
            {
                isLegal = false;
                return;
            }
            isLegal = true;
        }
        /// <summary>
        /// 检查文件是否存在
        /// </summary>
        /// <param name="filePath">地址</param>
        /// <returns></returns>
        private bool CheckFile(string filePath)
        {
            try
            {
                // When isLegal is false, the method returns true without touching the disk. The
                // writer in ReWriteFile then creates the file itself, while reading a missing file
                // throws and yields an empty string.
                if (!isLegal)
                {
                    return true;
                }
                if (!File.Exists(filePath))
                {
                    FileInfo file = new FileInfo(filePath);
                    file.Create();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 重新写文件
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <returns></returns>
        public virtual bool ReWriteFile(string userName)
        {
            try
            {
                if (CheckFile(_fileName))
                {
                    // Passing false overwrites the file, so it only ever holds the most recently
                    // written name.
                    using (StreamWriter sW = new StreamWriter(_fileName, false))
                    {
                        sW.Write(userName);
                    }
                }
                // True is returned even when CheckFile reported failure and nothing was written.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 获取文件内容
        /// </summary>
        /// <returns>用户名</returns>
        public virtual string GetFileContent()
        {
            try
            {
                string userName = string.Empty;
                if (CheckFile(_fileName))
                {
                    using (StreamReader sR = new StreamReader(_fileName))
                    {
                        // Only the first line is read, and ReadLine returns null for an empty
                        // file, so this method can return null.
                        userName = sR.ReadLine();
                    }
                }
                return userName;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
