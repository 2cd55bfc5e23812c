using System;
using System.Runtime.InteropServices;//要引入的空间
using System.Text;
using System.IO;
using System.Windows;

namespace RenderClient
{
    /// <summary>
    /// 访问Ini配置文件类
    /// </summary>
    public class OperateIniFile
    {
        /// <summary>
        /// 写Ini类API函数
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="val"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        [DllImport("kernel32")]
        private static extern int WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// 读Ini类API函数
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="def"></param>
        /// <param name="retVal"></param>
        /// <param name="size"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        [DllImport("kernel32")]
        private static extern long GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// 读ini文件
        /// </summary>
        /// <param name="Section">要读取的段落名称</param>
        /// <param name="Key">要读取的键</param>
        /// <param name="defaultValue">如果没有指定的键默认返回的值</param>
        /// <param name="iniFilePath">ini文件完全路径</param>
        /// <returns></returns>
        public static string ReadIniData(string Section, string Key, string defaultValue, string iniFilePath)
        {
            // Relative paths resolve against the application directory; an absolute path passes
            // through Path.Combine unchanged.
            iniFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, iniFilePath);
            if (File.Exists(iniFilePath))
            {
                // The buffer holds 1024 characters including the terminator, so longer values come
                // back cut to 1023 characters.
                StringBuilder buffer = new StringBuilder(1024);
                GetPrivateProfileString(Section, Key, defaultValue, buffer, 1024, iniFilePath);
                return buffer.ToString();
            }
            else
            {
                // A missing file returns an empty string, not defaultValue.
                return String.Empty;
            }
        }

        /// <summary>
        /// 写ini文件
        /// </summary>
        /// <param name="Section">要写入段落名称</param>
        /// <param name="Key">该段落下的键</param>
        /// <param name="Value">该段落下键的值</param>
        /// <param name="iniFilePath">ini文件完全路径</param>
        /// <returns></returns>
        public static bool WriteIniData(string Section, string Key, string Value, string iniFilePath)
        {
            iniFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, iniFilePath);
            // Writing never creates the file; if the file is missing, the method returns false.
            if (File.Exists(iniFilePath))
            {
                long result = WritePrivateProfileString(Section, Key, Value, iniFilePath);
                // A zero return from the API means the write failed.
                if (result == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

    }
}
