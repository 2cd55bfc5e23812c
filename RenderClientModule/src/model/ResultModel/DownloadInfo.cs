namespace model.ResultModel
{
    /// <summary>
    /// 下载信息. The result download page declares a field of this type and uses no member of it.
    /// </summary>
    public class DownloadInfo
    {
    }
}
