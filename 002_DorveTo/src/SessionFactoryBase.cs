/*
 * Base for factories that build RenderSession objects from stored ClientOptions. It stamps each
 * new session with an identifier built from the sync service name, a version and the session id.
 */
using System;
using System.Collections.Immutable;
using System.Threading;

internal abstract class SessionFactoryBase
{
    private readonly ClientOptions context;

    protected SessionFactoryBase(ClientOptions context)
    {
        this.context = context;
    }

    public ClientOptions Context()
    {
        return this.context;
    }

    protected RenderSession CreateRequest(Guid id, CancellationToken cancellationToken)
    {
        RenderSession session = new RenderSession(this.Context(), id, cancellationToken);
        // Invariant culture keeps the identifier text the same under any locale.
        session.GetStateStore().SetIdentifier(string.Format(global::System.Globalization.CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973308946), this.Context().GetSyncService().GetServiceName(), HeaderBuilder.GetVersion(), session.GetSessionId()));
        return session;
    }
}
