/*
 * Collects the options for an authorization-code token request and hands them to the export
 * pipeline. Create builds the instance, applies the scopes through btus and then stores the title.
 * The fluent With methods fill one shared options object. Validate runs the base checks before it
 * requires a title, and RunCoreAsync sends the connection from btur together with those same
 * options to ExportWithIrl.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Parameter builder for acquiring a token with the authorization code flow.
/// </summary>
public sealed class AcquireTokenByAuthorizationCodeBuilder : CommandHandlerBase<AcquireTokenByAuthorizationCodeBuilder>
{
    /// <summary>
    /// Options collected by the builder.
    /// </summary>
    private readonly ProjectOptions2 options = new ProjectOptions2();

    internal AcquireTokenByAuthorizationCodeBuilder(IExportPipeline pipeline)
        : base(pipeline)
    {
        ServiceClient.arou();
    }

    private ProjectOptions2 GetOptions()
    {
        return this.options;
    }

    internal override RequestKind RequestKind()
    {
        return global::RequestKind.AuthorizationCode;
    }

    internal static AcquireTokenByAuthorizationCodeBuilder Create(IExportPipeline pipeline, IEnumerable<string> scopes, string title)
    {
        ServiceClient.arou();
        // A null, empty or whitespace title is accepted at this point and is only rejected when
        // Validate runs.
        return new AcquireTokenByAuthorizationCodeBuilder(pipeline).btus(scopes).WithTitle(title);
    }

    private AcquireTokenByAuthorizationCodeBuilder WithTitle(string title)
    {
        this.GetOptions().SetTitle(title);
        return this;
    }

    internal override ClientConstants.ApiIds ApiId()
    {
        return ClientConstants.ApiIds.AcquireTokenByAuthorizationCode;
    }

    /// <summary>
    /// Validates the parameters and throws if the title is missing.
    /// </summary>
    protected override void Validate()
    {
        // The base checks run first, so any exception they throw comes before the missing-title
        // error.
        base.Validate();

        if (string.IsNullOrWhiteSpace(this.GetOptions().GetTitle()))
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973305354), StringResolver.ResolveString(-1973305440));
        }
    }

    internal override Task<ApiResponse> RunCoreAsync(CancellationToken cancellationToken)
    {
        IExportPipeline pipeline = this.GetContext();
        ConnectionInfo connection = this.btur();
        // This passes the builder's single options instance, so it carries every value set through
        // the With methods.
        return pipeline.ExportWithIrl(connection, this.GetOptions(), cancellationToken);
    }

    public AcquireTokenByAuthorizationCodeBuilder WithFlag(bool value)
    {
        // The connection is marked with FlagRequested whether value is true or false, and then the
        // value itself is recorded.
        this.btur().SetStatus(ErrorKind.FlagRequested);
        this.GetOptions().SetEnabled(value);
        return this;
    }

    public AcquireTokenByAuthorizationCodeBuilder WithLabel(string label)
    {
        this.GetOptions().SetPath(label);
        return this;
    }
}
