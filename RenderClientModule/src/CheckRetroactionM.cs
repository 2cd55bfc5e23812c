namespace RenderClient.Module
{
    /// <summary>
    /// 检查反馈. The item type of ScenariosAnalysisM.CheckRetroaction, which is only ever emptied;
    /// the analysis result is shown through CkJgFkM.
    /// </summary>
    public class CheckRetroactionM
    {
    }
}
