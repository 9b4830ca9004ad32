using System.Threading.Tasks;
using Microsoft.Identity.Client;

/// <summary>
/// The authority check for Azure AD authorities (AuthProviderFactory's Aad case). With validation
/// on, an authority whose host is none of the known cloud hosts is refused: no discovery service is
/// asked here. Without validation every authority passes.
/// </summary>
internal sealed class AadAuthorityValidator : ICommandRunner
{
    public AadAuthorityValidator(RenderSession session)
    {
    }

    public Task ExecuteAsync(ActionContext context)
    {
        if (context.GetValidateAuthority() && !ProviderRegistry.IsExact(context.GetHost()))
        {
            throw new MsalServiceException("invalid_instance", "The authority " + context.GetHost() + " is not a known Azure AD host.");
        }

        return Task.FromResult(0);
    }
}
