namespace RenderClient
{
    /// <summary>
    /// <para tool="">做云端接口请求实现请求api</para>
    /// </summary>
    internal enum HttpMethod
    {
        /// <summary>
        /// Only GET and POST exist; explicit numbers fix each member's integer value.
        /// </summary>
        Get = 0, Post = 1
    }
}
