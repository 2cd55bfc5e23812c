// Stand-in for py\dist\zipunzipexe.exe, the packing program that the client starts as
// zipunzipexe.exe "<zip to make>" "<folder>" before it uploads analysed scenes. It packs the
// folder, subfolders included, into the zip with SharpZipLib (the library the client itself uses)
// and prints what it made; entry names use the ANSI code page, as the client reads zips. It does
// not unpack anything.
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace RenderClient.StandIns
{
    public class Program
    {
        /// <summary>
        /// args[0] = 要生成的zip, args[1] = 要压缩的目录
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: zipunzipexe.exe \"<zip to make>\" \"<folder>\"");
                return 1;
            }
            ZipStrings.CodePage = Encoding.Default.CodePage;
            new FastZip().CreateZip(args[0], args[1], true, null);
            Console.WriteLine(args[0] + ": " + new FileInfo(args[0]).Length + " bytes from " + args[1]);
            return 0;
        }
    }
}
