using System.Collections.ObjectModel;

namespace RenderClient.Module
{
    /// <summary>
    /// 查看结果反馈: one section of the analysis JSON, such as the textures or "global". The
    /// result grid makes its columns from the public properties. Details is created with it,
    /// since the files of a section are added to it directly.
    /// </summary>
    public class CkJgFkM
    {
        public string Title { get; set; }

        /// <summary>
        /// "found/total", such as "8/10"
        /// </summary>
        public string Description { get; set; }

        public ObservableCollection<CkJgFkMDetails> Details { get; set; } = new ObservableCollection<CkJgFkMDetails>();
    }
}
