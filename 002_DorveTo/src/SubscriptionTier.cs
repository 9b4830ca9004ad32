/// <summary>
/// The licence states that the licence session reports (ProxySessionState's status), one for each
/// status message of LicenseResources; ProxyOptionVisitor has one handler for each.
/// </summary>
internal enum SubscriptionTier
{
    TrialActive,
    TrialActiveExpireSoon,
    TrialExpiredNoActiveGrant,
    CannotStartTrialNoActiveGrant,
    SubscriptionActiveRenewing,
    SubscriptionActiveNonRenewing,
    LicenseStillAlive,
    LicenseExpired,
    LicenseSuspended,
    LeaseExpired,
    NoLeases,
    NoLeasesForPool,
    DeviceLimitExceeded,
    DeviceBlocked,
    IdentityBlocked,
    NonAuthenticatedError,
    ServiceNotAccessible,
    ServiceError,
    WrongDateTimeError,
    UndeterminedError
}
