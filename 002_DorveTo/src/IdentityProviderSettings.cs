/*
 * Holds identity provider settings as string properties, each bound by its Configuration label to
 * a key in the source data. It also offers two yes-or-no checks on AccountType.
 */
using System;

[ ModelMarker ]

[ Flag( Enabled = true ) ]

internal sealed class IdentityProviderSettings
{
    #region Public properties

    [ Configuration( Label = "ver" ) ]
    public string Version { get; set; }

    [ Configuration( Label = "account_type" ) ]
    public string AccountType { get; set; }

    [ Configuration( Label = "federation_protocol" ) ]
    public string FederationProtocol { get; set; }

    [ Configuration( Label = "federation_metadata_url" ) ]
    public string FederationMetadataUrl { get; set; }

    [ Configuration( Label = "federation_active_auth_url" ) ]
    public string FederationActiveAuthUrl { get; set; }

    [ Configuration( Label = "cloud_audience_urn" ) ]
    public string CloudAudienceUrn { get; set; }

    [ Configuration( Label = "domain_name" ) ]
    public string DomainName { get; set; }

    #endregion Public properties

    #region Public methods

    /// <summary>
    /// True when AccountType equals the first resolved string under ordinal, case-insensitive
    /// comparison. The secondary check below works the same way with its own resolved string.
    /// </summary>
    public bool MatchesPrimaryAccountType()
    {
        return string.Equals( AccountType, StringResolver.ResolveString( -1973358837 ), StringComparison.OrdinalIgnoreCase );
    }

    public bool MatchesSecondaryAccountType()
    {
        return string.Equals( AccountType, StringResolver.ResolveString( -1973358821 ), StringComparison.OrdinalIgnoreCase );
    }

    #endregion Public methods
}
