namespace model
{
    /// <summary>
    /// 3ds Max photon and tiling options of a render job. It is stored inside the LogPageSetting
    /// JSON and copied into the job configuration as lightRenderM.
    /// </summary>
    public class LightRenderModel
    {
        /// <summary>
        /// 分块渲染, "1x1" to "4x4"
        /// </summary>
        public string blockrendering { get; set; }

        /// <summary>
        /// force_render, local_photons or render_photons
        /// </summary>
        public string rendertype { get; set; }

        /// <summary>
        /// 光子图宽度; 0 means not set by the user.
        /// </summary>
        public int photonswidth { get; set; }

        /// <summary>
        /// 光子图高度; 0 means not set by the user.
        /// </summary>
        public int photonsheight { get; set; }

        /// <summary>
        /// 输出格式, such as tga
        /// </summary>
        public string outputformaty { get; set; }
    }
}
