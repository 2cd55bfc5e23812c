/*
 * Groups the string fields for one upload transfer, covering file name, log, local and server
 * paths and a post message, as a value type copied on assignment.
 */
namespace RenderClient.Module
{
    public struct Ef
    {
        public string fxbegin;
        public string Log;
        public string uploadfilename;
        public string address;
        public string fileNamePath;
        public string saveName;
        public string serverType;
        public string serverSavePath;
        public string splitSavePath;
        public string fromdir;
        public string todir;
        public string tofile;
        public string PostMessage;

    }
}
