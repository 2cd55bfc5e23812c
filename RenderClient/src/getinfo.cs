/*
 * Reads a Maya scene file to find its application version and required plugins, stores them in an
 * ApplicationM and writes that object as JSON to a file in an output folder. getApplication picks
 * a reader by file extension. getMa scans text statements with regular expressions. getMb walks
 * tagged binary data 4 bytes at a time and uses startLeng to decode chunk lengths. getMb keeps the
 * chunk alignment in the splitCount field, which a FOR4 or FOR8 tag sets before FINF or PLUG
 * chunks are decoded, and which stays on the instance between calls.
 */
using RenderClient.Module;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace RenderClient
{
    public class getinfo
    {
        /// <summary>
        /// Chunk alignment size (4 or 8) taken from the FOR4/FOR8 tag
        /// </summary>
        public int splitCount;

        /// <summary>
        /// Get application info by file type
        /// </summary>
        /// <param name="path"></param>
        /// <param name="outpath"></param>
        /// <returns></returns>
        public ApplicationM getApplication(string path, string outpath)
        {
            // Only the extension decides the reader, and the file's content is not checked here.
            // The string comparison is case-sensitive, so an extension whose case differs from
            // constValue's falls through to the empty result.
            FileInfo fileinfo = new FileInfo(path);
            string fileExtension = fileinfo.Extension;

            if (fileExtension == constValue.matype)   
            {
                return getMa(path, outpath);
            }
            else if (fileExtension == constValue.mbtype)
            {
                return getMb(path, outpath);
            }
            else
            {
                // An unknown extension returns a fresh ApplicationM and writes no JSON file.
                return new ApplicationM();
            }
        }


        /// <summary>
        /// Get Maya Ascii File
        /// </summary>
        /// <param name="path"></param>
        /// <param name="outpath"></param>
        /// <returns></returns>
        private ApplicationM getMa(string path, string outpath)
        {
            ApplicationM application = new ApplicationM();
            FileStream fs = null;
            StreamWriter sw = null;
            StreamReader sr = null;
            try
            {
                application.appTpye = 0;
                List<Hashtable> plugins = new List<Hashtable>();
                application.error = 0;
                // Create truncates, so an older and longer JSON text leaves nothing behind.
                fs = new FileStream(outpath + "\\" + constValue.applications, FileMode.Create, FileAccess.ReadWrite);
                sw = new StreamWriter(fs);
                sr = new StreamReader(path, Encoding.UTF8);
                string line;
                // Group 1 captures the version text between the quotes. The pattern is unanchored,
                // but it needs the closing quote and semicolon, so it matches only once the
                // statement is complete.
                string versionPattern = "fileInfo \"version\" \"(.+)\";";
                // The pattern is anchored at both ends, so it matches only when the whole
                // collected statement is one requires statement. The greedy .* pushes the groups
                // to the last two quoted values, so requires "plugA" "1.0"; gives key plugA and
                // value 1.0.
                string patternPlugin = "^requires.* \"(.+)\" \"(.+)\";$";
                // Collects the lines of one statement until a line ending in ';' closes it, so
                // statements spread over several lines are matched as a whole.
                StringBuilder statement = new StringBuilder();
                while ((line = sr.ReadLine()) != null)
                {
                    // Scanning stops at the first createNode, because version and requires
                    // statements come before the node data; short and empty lines are read on.
                    if (line.StartsWith("createNode") || line.ToLower().IndexOf("createnode") > 0)
                    {
                        break;
                    }
                    if (!line.StartsWith("//"))
                    {
                        statement.Append(line);
                        // Both patterns run again after every appended line, so a statement is
                        // matched once its closing line has been added.
                        MatchCollection versions = Regex.Matches(Convert.ToString(statement), versionPattern);
                        for (int j = 0; j < versions.Count; j++)
                        {
                            application.appVersion = Convert.ToString(versions[j].Groups[1]);
                        }
                        MatchCollection requiresMatches = Regex.Matches(Convert.ToString(statement), patternPlugin);

                        for (int j = 0; j < requiresMatches.Count; j++)
                        {
                            var key = Convert.ToString(requiresMatches[j].Groups[1]);
                            var value = Convert.ToString(requiresMatches[j].Groups[2]);

                            // Each requires statement becomes its own one-entry table, so the same
                            // plugin name can appear more than once in the list.
                            Hashtable hashtable = new Hashtable();
                            hashtable.Add(key, value);
                            plugins.Add(hashtable);
                        }
                        // A line ending in ';' ends the statement, so the buffer is emptied before
                        // the next statement starts.
                        if (line.EndsWith(";"))
                        {
                            statement.Clear();
                        }
                        else {
                            statement.Append(line);
                        }
                        line = "";
                    }
                }
                application.plugins = plugins;

                JavaScriptSerializer serializer = new JavaScriptSerializer();
                var jsonStr = serializer.Serialize(application);

                sw.WriteLine(jsonStr);
                sr.Close();
                sw.Close();
                fs.Close();
            }
            catch (Exception)
            {
                // The scan failed, so the application is reported as an error (1), not as read.
                application.error = 1;
            }
            finally
            {
                // Closed here as well, so a failed scan leaves neither file open.
                if (sr != null) sr.Close();
                if (sw != null) sw.Close();
                if (fs != null) fs.Close();
            }
            // On failure, error is 1 and the object keeps whatever was found before the exception.
            // The JSON is written only after the loop, so an exception during the scan leaves the
            // output file empty.
            return application;
        }

        /// <summary>
        /// Get Maya Binary File
        /// </summary>
        /// <param name="path"></param>
        /// <param name="outpath"></param>
        /// <returns></returns>
        private ApplicationM getMb(string path, string outpath)
        {
            ApplicationM application = new ApplicationM();
            application.appTpye = 0;
            application.error = 0;
            // This is the same output file as getMa's, and Create empties it before the scan.
            FileStream fs = new FileStream(outpath + "\\" + constValue.applications, FileMode.Create, FileAccess.ReadWrite);
            StreamWriter sw = new StreamWriter(fs);

            int tagSize = 4;
            // There is no exception handling here: an error while opening or reading the scene
            // propagates to the caller.
            FileStream scene = new FileStream(path, FileMode.Open);

            byte[] tagBytes = new byte[tagSize];
            List<Hashtable> plugins = new List<Hashtable>();

            // Starting bytesRead at tagSize lets the loop make its first read.
            int bytesRead = tagSize;
            while (bytesRead > 0)
            {
                // The loop ends when Read returns 0 at end of file; a short last read leaves old
                // bytes in tagBytes.
                bytesRead = scene.Read(tagBytes, 0, tagSize);
                // Every 4-byte word is tested as a tag. Words that match nothing, such as the size
                // fields after FOR4 or FOR8, are simply passed by the next read.
                string text = Encoding.Default.GetString(tagBytes);
                if (text.Equals("FOR8"))
                {
                    this.splitCount = 8;
                }
                else if (text.Equals("FOR4"))
                {
                    this.splitCount = 4;
                }
                else
                {
                    // XFRM ends the scan, so only chunks before the first XFRM tag are read.
                    if (text.Equals("XFRM"))
                    {
                        break;
                    }
                    else if (text.Equals("FINF"))//文件信息
                    {
                        // With splitCount 8 this skips the 4 bytes between the tag and the 8-byte
                        // length; with 4 it skips nothing.
                        scene.Seek(this.splitCount - 4, SeekOrigin.Current);
                        byte[] lengthBytes = new byte[this.splitCount];
                        scene.Read(lengthBytes, 0, this.splitCount);
                        int chunkLength = this.startLeng(lengthBytes);
                        // A negative length, or one running past the end of the file, stops the
                        // scan instead of allocating the payload.
                        if (chunkLength < 0 || chunkLength > scene.Length - scene.Position)
                        {
                            break;
                        }
                        byte[] payload = new byte[chunkLength];
                        scene.Read(payload, 0, chunkLength);
                        text = Encoding.Default.GetString(payload);
                        // new char[1] holds the NUL character, so the payload splits at NUL
                        // separators and empty pieces are dropped; key NUL value NUL gives two
                        // fields.
                        char[] splitChar = new char[1];
                        string[] fields = text.Replace("/r", "").Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
                        // Skips the padding after the payload so the next 4-byte read lands on a
                        // tag; e.g. chunkLength 13 with splitCount 8 rounds up to 16 and skips 3
                        // bytes.
                        scene.Seek(Convert.ToInt32((Math.Ceiling(chunkLength / Convert.ToDouble(this.splitCount)) * this.splitCount) - chunkLength), SeekOrigin.Current);
                        // Fields are read as key then value. The application entry is passed over,
                        // and only a version key sets appVersion.
                        if (!(fields[0].Equals("application") && fields[1].Equals("maya")))
                        {
                            // A version that names x64 or x86 after its first character is kept as
                            // is. Any other version gets " x64" appended, so "2018" becomes "2018
                            // x64".
                            if (fields[0].Equals("version"))
                            {
                                //fields[1] 是版本号 
                                if (fields[1].IndexOf("x64") > 0 || fields[1].IndexOf("x86") > 0)
                                {
                                    application.appVersion = fields[1];
                                }
                                else
                                {
                                    application.appVersion = fields[1] + " x64";
                                }
                            }
                        }
                    }
                    else
                    {
                        // IndexOf > 0 matches LUG after the first character, as in the tag PLUG,
                        // where it sits at index 1. LUG at index 0 is not taken.
                        if (text.IndexOf("LUG") > 0)
                        {
                            // Reads the length and payload the same way as the FINF branch,
                            // including the bound check and the padding skip.
                            scene.Seek(this.splitCount - 4, SeekOrigin.Current);
                            byte[] lengthBytes = new byte[this.splitCount];
                            scene.Read(lengthBytes, 0, this.splitCount);//PLUG对应的长度
                            int chunkLength = this.startLeng(lengthBytes);//转换wei长度
                            if (chunkLength < 0 || chunkLength > scene.Length - scene.Position)
                            {
                                break;
                            }
                            byte[] payload = new byte[chunkLength];
                            scene.Read(payload, 0, chunkLength);//pluginkey-pluginvalue
                            text = Encoding.Default.GetString(payload);
                            char[] splitChar = new char[1];
                            string[] fields = text.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
                            Hashtable hashtable = new Hashtable();
                            // fields[0] is the plugin name and fields[1] its value, kept as a
                            // one-entry table like getMa's entries.
                            hashtable.Add(fields[0], fields[1]);
                            plugins.Add(hashtable);
                            scene.Seek(Convert.ToInt32((Math.Ceiling(chunkLength / Convert.ToDouble(this.splitCount)) * this.splitCount) - chunkLength), SeekOrigin.Current);
                        }
                    }
                }
            }
            // Plugins are assigned after the scan, so a scan stopped by XFRM or a bad length still
            // reports what was found before it.
            scene.Close();
            application.plugins = plugins;

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            var jsonStr = serializer.Serialize(application);

            sw.WriteLine(jsonStr);
            sw.Close();
            fs.Close();
            return application;
        }

        /// <summary>
        /// Reads a big-endian chunk length
        /// </summary>
        /// <param name="lengthBytes"></param>
        /// <returns></returns>
        public int startLeng(byte[] lengthBytes)
        {
            // Fewer than 8 bytes is read as a 4-byte length, and at least 4 bytes are needed or
            // indexing throws. Reversing the big-endian bytes suits BitConverter on a
            // little-endian machine: 00 00 00 0D becomes 0D 00 00 00, read as 13.
            if (lengthBytes.Length < 8)
            {
                byte[] shortArray = new byte[] { lengthBytes[0], lengthBytes[1], lengthBytes[2], lengthBytes[3] };
                Array.Reverse(shortArray);
                return BitConverter.ToInt32(shortArray, 0);
            }
            // For 8 or more bytes, only the first 8 are used.
            byte b = lengthBytes[0];
            byte b2 = lengthBytes[1];
            byte b3 = lengthBytes[2];
            byte b4 = lengthBytes[3];
            byte b5 = lengthBytes[4];
            byte b6 = lengthBytes[5];
            byte b7 = lengthBytes[6];
            byte b8 = lengthBytes[7];
            byte[] array2 = new byte[]
            {
                b,
                b2,
                b3,
                b4,
                b5,
                b6,
                b7,
                b8
            };
            Array.Reverse(array2);
            // After reversing, ToInt32 reads the first four bytes, which are the last four of the
            // original, so only the low 32 bits of the length are kept. On a little-endian
            // machine, 00 00 00 00 00 00 00 20 gives 32.
            return BitConverter.ToInt32(array2, 0);
        }


        /// <summary>
        /// 获取文件夹下的文件，pattern可过滤文件格式，如pattern = "*.txt"，
        /// 将会得到该文件下所有txt文件，注意：pattern最好不要写为"*.*" ，
        /// 会包含系统文件，导致给pattern赋值 *.txt 始终得不到任何文件
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="pattern"></param>
        /// <returns></returns>
        public static string GetFiles(DirectoryInfo directory, string pattern)
        {
            // Returns full paths each followed by ';', such as "a\x.txt;a\sub\y.txt;". A missing
            // directory or a blank pattern gives an empty string.
            string filenames = "";
            if (!directory.Exists || string.IsNullOrWhiteSpace(pattern))
            {
                return filenames;
            }
            // Files of this directory come before those of its subdirectories, which are walked
            // depth first.
            foreach (FileInfo f in directory.GetFiles(pattern))
            {
                filenames += f.FullName + ";";
            }
            foreach (DirectoryInfo d in directory.GetDirectories())
            {
                // Each subdirectory's string already ends in ';', so plain concatenation keeps the
                // separators.
                filenames += GetFiles(d, pattern);
            }
            return filenames;
        }
    }
}
