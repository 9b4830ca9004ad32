/*
 * Lazily creates one shared dispatcher that forwards each authentication event to a fixed list of
 * three handlers, in list order. Failures carrying a FailedPrerequisiteException are not forwarded
 * at all, while success and cancellation always reach every handler.
 */
using System;
using System.Collections.Generic;
using Microsoft.Identity.Client;

internal sealed class EventDispatcher : IAuthEvents
{
    /// <summary>
    /// Lazy makes construction happen on first Instance call, and its default mode builds the
    /// handler list only once even if threads race.
    /// </summary>
    private static readonly System.Lazy<EventDispatcher> _target
        = new System.Lazy<EventDispatcher>(() => new EventDispatcher());

    private readonly IEnumerable<IAuthEvents> _applicationCollection;

    private EventDispatcher()
    {
        _applicationCollection = new List<IAuthEvents>
        {
            new VersionCheckHandler(),
            new ImportPreprocessHandler(),
            new UploadProgressHandler()
        };
    }

    public IEnumerable<IAuthEvents> Handlers()
    {
        return _applicationCollection;
    }

    public static EventDispatcher Instance()
    {
        return _target.Value;
    }

    public void OnAuthFailed(CacheContext context, IReadOnlyDictionary<string, string> expectedHeaders, MsalServiceException serviceException)
    {
        // Prerequisite failures stop here, so no handler sees them.
        if (!(serviceException is FailedPrerequisiteException))
        {
            foreach (var application in Handlers())
            {
                application.OnAuthFailed(context, expectedHeaders, serviceException);
            }
        }
    }

    public void OnAuthSucceeded(CacheContext context, IReadOnlyDictionary<string, string> expectedHeaders)
    {
        foreach (var application in Handlers())
        {
            application.OnAuthSucceeded(context, expectedHeaders);
        }
    }

    public void OnAuthCancelled()
    {
        foreach (var application in Handlers())
        {
            application.OnAuthCancelled();
        }
    }
}
