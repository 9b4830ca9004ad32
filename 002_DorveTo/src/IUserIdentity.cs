/*
 * Returns an auth token and sets the account id and user name.
 */
using System;

internal interface IUserIdentity
{
    string GetAuthToken();
    void SetAccountId(Guid accountId);
    void SetUserName(string name);
}
