// Stand-in for the signed-in account's profile (IAccountProfile, as ServiceRegistrations registers
// it): the account service behind it is not part of this source, and no run reaches a host outside
// this machine. The account that SelectAccountAsync picks is the one the sign-in stand-in signs in
// (TextStream: the setting DORVETO_SIGNIN_ACCOUNT, by default the user's name at localhost); it
// carries no access token of its own, and until an account is picked there is none.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;

internal sealed class AccountProfile : IAccountProfile
{
    private readonly object gate = new object();

    private readonly Dictionary<Guid, bool> accountFlags = new Dictionary<Guid, bool>();

    private readonly BehaviorSubject<UserAccount2> profile = new BehaviorSubject<UserAccount2>(new UserAccount2(null, null, null));

    public string Email => profile.Value.Email;

    public Guid? GetAccountId() => profile.Value.GetUserId();

    public string GetAuthToken() => null;

    public string GetDisplayName() => profile.Value.GetName();

    public IObservable<UserAccount2> ProfileChanges() => profile;

    public Task SelectAccountAsync(Guid accountId)
    {
        string account = Environment.GetEnvironmentVariable(TextStream.AccountSetting);
        if (string.IsNullOrEmpty(account))
        {
            account = Environment.UserName + "@localhost";
        }
        profile.OnNext(new UserAccount2(accountId, account, account.Split('@')[0]));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Drops the profile's picture and names: the stand-in keeps no picture, so the profile goes
    /// back to no account.
    /// </summary>
    public void ClearAvatar()
    {
        profile.OnNext(new UserAccount2(null, null, null));
    }

    public Task SetAccountFlag(Guid accountId, bool value)
    {
        lock (gate)
        {
            accountFlags[accountId] = value;
        }
        return Task.CompletedTask;
    }

    public Task<(string, string)> GetUserNamesAsync() => Task.FromResult((GetDisplayName(), Email));
}
