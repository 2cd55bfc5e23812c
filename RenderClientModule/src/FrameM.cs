namespace RenderClient.Module
{
    /// <summary>
    /// 帧范围 of the task settings, bound as TackSetting.Frame.Begin and .End: the frame range of
    /// the stored settings.
    /// </summary>
    public class FrameM : LogPageFrame
    {
    }
}
