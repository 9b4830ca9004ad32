namespace DorveTo.Core.Common.Domain.Proxy
{
    /// <summary>
    /// How the program reaches the web: directly, or through an HTTP proxy with its host, port and
    /// login.
    /// </summary>
    internal enum ProxyServerOption
    {
        NoProxy,
        HttpProxy
    }
}
