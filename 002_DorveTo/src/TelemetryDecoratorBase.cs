using System;
using System.Threading.Tasks;

/// <summary>
/// Base of the request processors that report each call to the telemetry session: one activity a
/// call, named after the call's API, ended with the response or with the exception it threw.
/// Without a session (none is made when the unit is not accepted) the call runs unreported.
/// </summary>
internal abstract class TelemetryDecoratorBase
{
    private readonly ITelemetrySession session;

    protected TelemetryDecoratorBase(ITelemetrySession session)
    {
        this.session = session;
    }

    protected async Task<ApiResponse> TrackAsync(ConnectionInfo connection, Func<Task<ApiResponse>> call)
    {
        if (session == null)
        {
            return await call().ConfigureAwait(false);
        }

        ProjectItemEntry activity = session.StartActivity(session.CreateContext(), connection.GetApiIds().ToString());
        try
        {
            ApiResponse response = await call().ConfigureAwait(false);
            session.EndActivity(activity, response);
            return response;
        }
        catch (Exception exception)
        {
            session.EndActivity(activity, exception);
            throw;
        }
    }
}
