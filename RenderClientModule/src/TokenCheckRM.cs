namespace RenderClient.Module
{
    /// <summary>
    /// 令牌校验结果. Billing.CheckToken creates one; the checkToken reply is the plain text
    /// "valid", so no member of it is read.
    /// </summary>
    public class TokenCheckRM
    {
    }
}
