/*
 * Runs a load supplied by a subclass against a request address and a base address, and chooses the
 * thread it runs on. ExchangeAsync adds a query parameter to the address and then calls
 * PrepareAndLoad. PrepareAndLoad stores both addresses in fields before LoadCore reads them
 * through the protected getters. The load runs inline on a non-MTA thread, is posted to the stored
 * synchronization context when one is set, and otherwise runs on a StaTaskScheduler while the
 * caller blocks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

internal abstract class UriLoaderBase : IEndpointClient
{
    private Uri requestUri;
    private Uri baseUri;
    private object userState;
    private SynchronizationContext syncContext;
    private RenderSession session;

    /// <summary>
    /// Performs the load for the configured addresses.
    /// </summary>
    protected abstract AuthResult LoadCore();

    /// <summary>
    /// Gets the request address.
    /// </summary>
    protected Uri GetRequestUri()
    {
        return requestUri;
    }

    /// <summary>
    /// Sets the request address.
    /// </summary>
    /// <param name="address">Address.</param>
    private void SetRequestUri(Uri address)
    {
        requestUri = address;
    }

    /// <summary>
    /// Gets the base address.
    /// </summary>
    protected Uri GetBaseUri()
    {
        return baseUri;
    }

    /// <summary>
    /// Sets the base address.
    /// </summary>
    /// <param name="address">Address.</param>
    private void SetBaseUri(Uri address)
    {
        baseUri = address;
    }

    public object GetUserState()
    {
        return userState;
    }

    public void SetUserState(object state)
    {
        userState = state;
    }

    /// <summary>
    /// Gets the synchronization context.
    /// </summary>
    /// <returns>The synchronization context.</returns>
    protected SynchronizationContext GetSyncContext()
    {
        return syncContext;
    }

    /// <summary>
    /// Sets the synchronization context.
    /// </summary>
    /// <param name="context">Context.</param>
    protected void SetSyncContext(SynchronizationContext context)
    {
        syncContext = context;
    }

    public RenderSession GetSession()
    {
        return session;
    }

    public void SetSession(RenderSession value)
    {
        session = value;
    }

    public async Task<AuthResult> ExchangeAsync(Uri address, Uri emitter, RenderSession renderSession, CancellationToken token)
    {
        AuthResult result = null;

        // The address gets one extra query parameter before loading, and builder.Uri replaces the
        // caller's value on every path below.
        UriBuilder builder = new UriBuilder(address);
        UriBuilderExtensions.SetQueryParameter(builder, StringResolver.ResolveString(-1973406719), StringResolver.ResolveString(-1973406691));
        address = builder.Uri;

        Action load = () => result = PrepareAndLoad(address, emitter);

        // Reports success or failure through the TaskCompletionSource passed as state, so an
        // exception thrown on the posted context reaches the awaiting caller.
        Action<object> loadOnContext =
            (state) =>
            {
                try
                {
                    result = PrepareAndLoad(address, emitter);
                    ((TaskCompletionSource<object>)state).TrySetResult(null);
                }
                catch (Exception ex)
                {
                    ((TaskCompletionSource<object>)state).TrySetException(ex);
                }
            };

        // A non-MTA thread runs the load inline. An MTA thread either posts to the stored context
        // or runs the load on a StaTaskScheduler and waits for it to finish.
        if (Thread.CurrentThread.GetApartmentState() != ApartmentState.MTA)
        {
            load();
        }
        else if (GetSyncContext() != null)
        {
            // Post the delegate to the synchronization context and wait for its result.
            TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
            GetSyncContext().Post(new SendOrPostCallback(loadOnContext), tcs);
            await tcs.Task.ConfigureAwait(false);
        }
        else
        {
            using (var scheduler = new StaTaskScheduler(1))
            {
                try
                {
                    Task.Factory
                        .StartNew(load, token, TaskCreationOptions.None, scheduler)
                        .Wait();
                }
                catch (AggregateException ex)
                {
                    // The failure is logged to the session's state store. Then the first inner
                    // exception, unwrapped one more level if it is itself an AggregateException,
                    // is rethrown in place of the wrapper.
                    renderSession.GetStateStore().Error(ExceptionFormatter.Format(ex.InnerException));
                    Exception inner = ex.InnerExceptions[0];
                    if (inner is AggregateException)
                    {
                        inner = ((AggregateException)inner).InnerExceptions[0];
                    }
                    throw inner;
                }
            }
        }

        // result is written by whichever path ran and is returned through a new task.
        return await Task.Factory.StartNew(() => result).ConfigureAwait(false);
    }

    /// <summary>
    /// The addresses are stored before LoadCore runs, because LoadCore reads them through
    /// GetRequestUri and GetBaseUri.
    /// </summary>
    internal AuthResult PrepareAndLoad(Uri address, Uri emitter)
    {
        SetRequestUri(address);
        SetBaseUri(emitter);
        return LoadCore();
    }

    /// <summary>
    /// Validates the redirect address and returns it.
    /// </summary>
    /// <returns>The validated address.</returns>
    /// <param name="uri">Uri.</param>
    public Uri ResolveUri(Uri uri)
    {
        // Validation is delegated to RedirectUriValidator with false as its second argument, and
        // the same Uri instance is returned.
        RedirectUriValidator.ValidateRedirectUri(uri, false);
        return uri;
    }
}
