// Stand-in for mayabatch.exe, the Maya batch host that the client runs with its analysis script
// as mayabatch.exe -batch -file "<scene>" -script "<script>" 1 "<outdir>". The build puts it at
// stand-ins\Maya2016\bin\mayabatch.exe, to be chosen on the settings page as the Maya path (the
// page reads the version 2016 from the folder name). Without the host the script (which it does
// not read) cannot run, so it reads what it can of the scene itself: from a Maya ASCII (.ma)
// scene its cameras (named by their transform; a camera with ".rnd" no is not rendered), its
// render layers, its file textures (".ftn") and its referenced scenes ("file -r"), each checked
// on disk; from any other scene only its name. It writes
//   <outdir>\analysis.log   the referenced files, found or missing (UTF-8),
//   <outdir>\settings.conf  the Maya settings; frame range, resolution and renderer are not read
//                           and are Maya's defaults for a new scene (ANSI code page),
// and leaves applications.conf, which getInfo.exe wrote, as it is.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace RenderClient.StandIns
{
    public class Program
    {
        /// <summary>
        /// args: -batch -file 场景文件 -script 分析脚本 1 输出目录
        /// </summary>
        public static int Main(string[] args)
        {
            int fileIndex = Array.IndexOf(args, "-file");
            if (fileIndex < 0 || fileIndex + 1 >= args.Length || !File.Exists(args[fileIndex + 1]))
            {
                Console.WriteLine("usage: mayabatch.exe -batch -file \"<existing scene>\" -script \"<script>\" 1 \"<outdir>\"");
                return 1;
            }
            string scene = Path.GetFullPath(args[fileIndex + 1]);
            string outdir = args[args.Length - 1];

            var renderCameras = new List<string>();
            var otherCameras = new List<string>();
            var renderLayers = new List<string>();
            var textures = new List<string>();
            var references = new List<string>();
            if (Path.GetExtension(scene).ToLower() == ".ma")
            {
                string camera = null;
                foreach (string statement in Statements(scene))
                {
                    Match m = Regex.Match(statement, "^createNode (\\w+) .*-n \"([^\"]+)\"");
                    if (m.Success)
                    {
                        camera = null;
                        if (m.Groups[1].Value == "camera")
                        {
                            Match parent = Regex.Match(statement, "-p \"([^\"]+)\"");
                            camera = parent.Success ? parent.Groups[1].Value : m.Groups[2].Value;
                            renderCameras.Add(camera);
                        }
                        else if (m.Groups[1].Value == "renderLayer")
                        {
                            renderLayers.Add(m.Groups[2].Value);
                        }
                    }
                    else if (camera != null && Regex.IsMatch(statement, "^setAttr \"\\.rnd\" no;"))
                    {
                        renderCameras.Remove(camera);
                        otherCameras.Add(camera);
                    }
                    else if ((m = Regex.Match(statement, "^setAttr \"\\.ftn\" -type \"string\" \"([^\"]+)\";")).Success)
                    {
                        textures.Add(m.Groups[1].Value);
                    }
                    else if ((m = Regex.Match(statement, "^file .*-r .*\"([^\"]+)\";$")).Success)
                    {
                        references.Add(m.Groups[1].Value);
                    }
                }
            }

            var texturesGroup = FileGroup(scene, textures);
            var referencesGroup = FileGroup(scene, references);
            var global = new Dictionary<string, object>();
            global["allFiles"] = texturesGroup.Item2 + referencesGroup.Item2;
            global["missingFiles"] = texturesGroup.Item3 + referencesGroup.Item3;
            var analysis = new Dictionary<string, object>();
            analysis["global"] = global;
            analysis["纹理文件"] = texturesGroup.Item1;
            analysis["参考文件"] = referencesGroup.Item1;

            var settings = new Dictionary<string, object>();
            settings["renderCameras"] = renderCameras;
            settings["otherCameras"] = otherCameras;
            settings["renderLayers"] = renderLayers;
            settings["otherLayers"] = new string[0];
            settings["frameRange"] = "1*10*1";
            settings["resolution"] = "640*480";
            settings["renderer"] = "mayaSoftware";
            settings["outputType"] = "";
            settings["VR_MissVRfile"] = "";

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            File.WriteAllBytes(Path.Combine(outdir, "analysis.log"), Encoding.UTF8.GetBytes(serializer.Serialize(analysis)));
            File.WriteAllBytes(Path.Combine(outdir, "settings.conf"), Encoding.Default.GetBytes(serializer.Serialize(settings)));
            Console.WriteLine(Path.GetFileName(scene) + ": " + (renderCameras.Count + otherCameras.Count) + " camera(s), "
                + global["allFiles"] + " referenced file(s), " + global["missingFiles"] + " missing");
            return 0;
        }

        /// <summary>
        /// 逐条读出.ma的语句（一条语句可跨多行，以';'结束），跳过注释行
        /// </summary>
        private static IEnumerable<string> Statements(string scene)
        {
            var statement = new StringBuilder();
            foreach (string line in File.ReadLines(scene))
            {
                string text = line.Trim();
                if (text.StartsWith("//"))
                {
                    continue;
                }
                statement.Append(statement.Length > 0 ? " " : "").Append(text);
                if (text.EndsWith(";"))
                {
                    yield return statement.ToString();
                    statement.Clear();
                }
            }
        }

        /// <summary>
        /// 一类引用文件：相对路径以场景所在目录为准，逐个检查是否存在
        /// </summary>
        /// <returns>(该类的summary与files, 文件数, 缺失数)</returns>
        private static Tuple<Dictionary<string, object>, int, int> FileGroup(string scene, List<string> paths)
        {
            var files = new List<Dictionary<string, object>>();
            foreach (string path in paths.Distinct())
            {
                string fullPath = Path.Combine(Path.GetDirectoryName(scene), path);
                var file = new Dictionary<string, object>();
                file["filename"] = Path.GetFileName(fullPath);
                file["path"] = Path.GetDirectoryName(fullPath);
                file["checkResult"] = File.Exists(fullPath) ? "found" : "missing";
                files.Add(file);
            }
            int missing = files.Count(f => (string)f["checkResult"] == "missing");
            var summary = new Dictionary<string, object>();
            summary["allFiles"] = files.Count;
            summary["missingFiles"] = missing;
            var group = new Dictionary<string, object>();
            group["summary"] = summary;
            group["files"] = files;
            return Tuple.Create(group, files.Count, missing);
        }
    }
}
