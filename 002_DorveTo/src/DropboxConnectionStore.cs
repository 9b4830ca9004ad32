using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Storage;

/// <summary>
/// The Dropbox accounts connected to DorveTo: keeps the token of each signed-in account and
/// publishes the team and personal connections that the storage service makes from them. The team
/// account is the primary connection and the personal one the secondary.
/// </summary>
internal sealed class DropboxConnectionStore : IDropboxConnectionService
{
    private readonly IDropboxService _dropboxService;
    private readonly List<string> _tokens = new List<string>();
    private readonly BehaviorSubject<ConnectedDropboxConnectionsPair> _pairs =
        new BehaviorSubject<ConnectedDropboxConnectionsPair>(new ConnectedDropboxConnectionsPair());

    public DropboxConnectionStore(IDropboxService dropboxService)
    {
        _dropboxService = dropboxService;
    }

    /// <summary>
    /// Adds the token of a newly signed-in account and connects it.
    /// </summary>
    public void AddToken(string token)
    {
        lock (_tokens)
        {
            if (!_tokens.Contains(token))
            {
                _tokens.Add(token);
            }
        }
        Refresh();
    }

    /// <summary>
    /// Drops the token of a disconnected account.
    /// </summary>
    public void RemoveToken(string token)
    {
        lock (_tokens)
        {
            _tokens.Remove(token);
        }
        Refresh();
    }

    public IObservable<ConnectedDropboxConnectionsPair> ObserveConnectionPairs() => _pairs;

    public IObservable<DropboxConnection> ObserveConnections() => _pairs.Select(pair => pair.TeamAccount);

    public IObservable<DropboxConnection> ObserveActiveConnections() => _pairs.Select(pair => pair.PersonalAccount);

    public DropboxConnection GetPrimaryConnection() => _pairs.Value.TeamAccount;

    public DropboxConnection GetSecondaryConnection() => _pairs.Value.PersonalAccount;

    public ConnectedDropboxConnectionsPair GetConnectedPair() => _pairs.Value;

    public void Refresh()
    {
        _ = RefreshAsync();
    }

    /// <summary>
    /// Connects the accounts of the kept tokens again and publishes the pair they make.
    /// </summary>
    public async Task RefreshAsync()
    {
        List<string> tokens;
        lock (_tokens)
        {
            tokens = _tokens.ToList();
        }
        try
        {
            _pairs.OnNext(await _dropboxService.GetConnectedPairAsync(tokens));
        }
        catch (Exception e)
        {
            ExceptionReporter.LogException(e, false);
        }
    }
}
