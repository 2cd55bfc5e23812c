using System;

namespace model
{
    /// <summary>
    /// The update manifest UpdateApp/&lt;version&gt;/update.xml, filled element by element by
    /// CheckUpdateAppVersion.
    /// </summary>
    public class UpdateInfo
    {
        public string AppName { get; set; }

        /// <summary>
        /// Null when update.xml has no AppVersion.
        /// </summary>
        public Version AppVersion { get; set; }

        public Version RequiredMinVersion { get; set; }

        /// <summary>
        /// 更新说明
        /// </summary>
        public string Desc { get; set; }

        public Guid MD5 { get; set; }

        public bool Auto { get; set; }
    }
}
