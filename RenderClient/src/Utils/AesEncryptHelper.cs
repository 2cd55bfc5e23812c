using System.IO;

namespace RenderClient.Utils
{
    /// <summary>
    /// The analysis scripts are kept encrypted to hide them from a reader. By this project's rules
    /// nothing here decodes them: DecryptFile hands the file on to the output path as it is, and
    /// key is not used.
    /// </summary>
    public static class AesEncryptHelper
    {
        public static void DecryptFile(string inputFile, string outputFile, string key)
        {
            File.Copy(inputFile, outputFile, true);
        }
    }
}
