using System;

/// <summary>
/// What the settings reader asks of the sign-in client's configuration: a factory of the token
/// input chain and a filter that builds the record client. The program sets neither, so the reader
/// falls back to its own input chain and to NullDataService.
/// </summary>
internal sealed partial class ConnectionSettings
{
    private readonly Func<IFilterChain> _tokenFactory;

    private readonly Func<HostContext2, ConnectionSettings, ILogger2, IRecordClient> _requestFilter;

    public Func<IFilterChain> GetTokenFactory() => _tokenFactory;

    public Func<HostContext2, ConnectionSettings, ILogger2, IRecordClient> GetRequestFilter() => _requestFilter;
}
