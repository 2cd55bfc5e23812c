namespace model
{
    /// <summary>
    /// One render cluster of the node/nodelist reply, such as {"title":"无锡","tag":"STORAGE_WUXI"}.
    /// Newtonsoft fills it by property name.
    /// </summary>
    public class RenderNodeModel
    {
        /// <summary>
        /// 按钮上显示的名称
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// The zone and node tag sent to the server as node_tag.
        /// </summary>
        public string tag { get; set; }
    }
}
