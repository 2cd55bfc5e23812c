/*
 * Keeps login and account values in static fields, shared by all code in the process.
 */
namespace RenderClient.Module
{
    public struct UserMcs
    {
        public static string userId = "";
        public static string pwd = "";
        public static string token = "";
        public static int appid = 0;
        public static string bucketName = "teltebex";
    }
}
