/*
 * Groups the string fields for one download transfer, including source address, local and server
 * paths and job id, as a value type, so each assignment copies every field.
 */
namespace RenderClient.Module
{
    public struct EFDown
    {
        public string start;
        public string begin;
        /// <summary>
        /// Length is held as text, so callers must parse it before doing arithmetic with it.
        /// </summary>
        public string lenFile;
        public string dpath;
        public string dfilename;
        public string dDownloadUrl;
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
        public string job_id;

    }
}
