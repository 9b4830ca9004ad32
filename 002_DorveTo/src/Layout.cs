/// <summary>
/// Which accounts an authority signs in: any account, any organisation's, personal accounts, or
/// one tenant's.
/// </summary>
internal enum Layout
{
    AnyAccount,
    AnyOrganization,
    PersonalAccount,
    SingleTenant
}
