/*
 * Hashes a file's contents with SHA-1 and returns the digest as 40 uppercase hex characters, with
 * the dashes from BitConverter's output removed.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace RenderClient
{
    class SHA1
    {
        public static string GetSHA1(string filePath)
        {
            string hash = "";
            FileStream stream = null;
            SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
            try
            {
                // Double quotes are stripped so a quoted path works, and ReadWrite sharing lets
                // the file be read while other handles hold it open.
                stream = new FileStream(filePath.Replace("\"", ""), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                byte[] hashBytes = sha.ComputeHash(stream);
                stream.Close();
                hash = BitConverter.ToString(hashBytes).Replace("-", "");
            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                stream?.Close();
            }
            return hash;
        }
    }
}
