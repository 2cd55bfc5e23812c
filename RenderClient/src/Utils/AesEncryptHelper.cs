using System.IO;

namespace RenderClient.Utils
{
    /// <summary>
    /// The analysis scripts are kept encrypted to hide them from a reader. DecryptFile copies
    /// the file to the output path unchanged, overwriting any file there; the key is not used.
    /// </summary>
    public static class AesEncryptHelper
    {
        public static void DecryptFile(string inputFile, string outputFile, string key)
        {
            File.Copy(inputFile, outputFile, true);
        }
    }
}
