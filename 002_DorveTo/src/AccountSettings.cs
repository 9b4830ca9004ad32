/// <summary>
/// What the Dropbox sync app writes about the accounts signed in to it: the personal account and
/// the business (team) account, each with its folder and subscription type.
/// </summary>
internal sealed class AccountSettings
{
    public SyncAccount Personal { get; set; }

    public SyncAccount Business { get; set; }

    internal sealed class SyncAccount
    {
        public string Path { get; set; }

        public string Root_Path { get; set; }

        public string Subscription_Type { get; set; }
    }
}
