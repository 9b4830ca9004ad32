/*
 * Contract for reading the current account's id, token, email and names, watching profile changes,
 * and selecting or flagging accounts by Guid.
 */
using System;
using System.Threading.Tasks;

internal interface IAccountProfile
{
    Guid? GetAccountId();
    string GetAuthToken();

    string Email { get; }

    string GetDisplayName();
    IObservable<UserAccount2> ProfileChanges();
    Task SelectAccountAsync(Guid accountId);
    void ClearAvatar();
    Task SetAccountFlag(Guid accountId, bool value);
    Task<(string, string)> GetUserNamesAsync();
}
