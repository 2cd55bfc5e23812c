/*
 * Builds base64 signatures for a storage request. The text made of a, k, e, t, r, f and b is
 * signed with HMAC-SHA1 keyed by secretKey, and the 20-byte digest is followed by that same text
 * before encoding. The reusable form passes the caller's expiry and an empty file id. The
 * single-use form passes expiry 0 and a file id built from appId, bucket and path.
 */
using System;
using System.Text;
using System.Security.Cryptography;


namespace RenderClient
{
    public class Sign
    {
        /// <summary>
        /// signature 多次有效签名计算
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="secretId"></param>
        /// <param name="secretKey"></param>
        /// <param name="expired"></param>
        /// <param name="fileId"></param>
        /// <param name="bucketName"></param>
        /// <returns></returns>
        private static string Signature(int appId, string secretId, string secretKey, Int64 expired, string fileId, string bucketName)
        {
            // Empty credentials yield the string -1 instead of a signature, so callers must check
            // for it.
            if (secretId == "" || secretKey == "")
            {
                return "-1";
            }
            // Milliseconds divided by 1000 with integer division truncate to whole seconds, e.g.
            // 12999 ms gives 12.
            Int64 current = Extension.ToUnixTime(DateTime.Now) / 1000;//获取当前服务器时间戳
            int rdm;
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] rdmBytes = new byte[4];
                rng.GetBytes(rdmBytes);
                // Masking with Int32.MaxValue clears the sign bit so r is never negative; bytes
                // that read as -5 become 2147483643.
                rdm = BitConverter.ToInt32(rdmBytes, 0) & Int32.MaxValue;
            }
            //签名原文
            string original = "a=" + appId + "&k=" + secretId + "&e=" + expired + "&t=" + current + "&r=" + rdm + "&f=" + fileId + "&b=" + bucketName;
            using (HMACSHA1 signKey = new HMACSHA1(System.Text.Encoding.UTF8.GetBytes(secretKey)))
            {
                byte[] hash = signKey.ComputeHash(Encoding.UTF8.GetBytes(original));
                //合并
                byte[] plain = Encoding.UTF8.GetBytes(original);
                // Digest first, then text: 60 bytes of text give 80 bytes in all, which encode to
                // 108 base64 characters.
                byte[] signContent = new byte[hash.Length + plain.Length];
                System.Array.Copy(hash, 0, signContent, 0, hash.Length);
                System.Array.Copy(plain, 0, signContent, hash.Length, plain.Length);
                //base64 编码
                return Convert.ToBase64String(signContent);
            }
        }

        /// <summary>
        ///  signature 多次有效签名计算
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="secretId"></param>
        /// <param name="secretKey"></param>
        /// <param name="expired"></param>
        /// <param name="bucketName"></param>
        /// <returns></returns>
        public static string Signature(int appId, string secretId, string secretKey, Int64 expired, string bucketName)
        {
            // The empty file id leaves the f field with no value in the signed text.
            return Signature(appId, secretId, secretKey, expired, "", bucketName);
        }

        /// <summary>
        /// signature 单次有效签名计算
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="secretId"></param>
        /// <param name="secretKey"></param>
        /// <param name="remotePath"></param>
        /// <param name="bucketName"></param>
        /// <returns></returns>
        public static string SignatureOnce(int appId, string secretId, string secretKey, string remotePath, string bucketName)
        {
            // remotePath should start with a slash; appId 10, bucket b and /x.mb give /10/b/x.mb.
            string fileId = "/" + appId + "/" + bucketName + remotePath;
            return Signature(appId, secretId, secretKey, 0, fileId, bucketName);
        }
    }
}
