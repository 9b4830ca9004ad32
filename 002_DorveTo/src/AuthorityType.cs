/// <summary>
/// The kind of sign-in authority: Azure AD, AD FS or Azure AD B2C.
/// </summary>
internal enum AuthorityType
{
    Aad,
    Adfs,
    B2C
}
