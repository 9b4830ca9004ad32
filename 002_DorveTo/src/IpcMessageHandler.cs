/*
 * Handles IPC requests: it accepts only messages whose sender is "MappingGui" and dispatches each
 * one by method name to a handler. Most handlers check their parameters, queue async work through
 * SchedulerBridge and return an empty success result at once, so success means the work was
 * queued, not that it finished. The service-identifiers request instead returns data read directly
 * from the activity, status and storage services. Every error result carries a message and an
 * empty ReturnValues dictionary.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Toolkit.Ipc;

#endregion

internal sealed partial class IpcMessageHandler : IIpcHandler
{
    private readonly IStatusMonitor _statusMonitor;
    private readonly ITextStream _textStream;
    private readonly ISessionService _sessionService;
    private readonly IPausable _pausable;
    private readonly Cache2 _projectCache;
    private readonly IActivityState _activityState;
    private readonly IProjectStorageState _projectStorageState;
    private readonly IProjectOperationsService _projectOperations;
    private readonly NamedWorker _worker;

    public IpcMessageHandler(
        IStatusMonitor statusMonitor
        , ITextStream textStream
        , ISessionService sessionService
        , IPausable pausable
        , Cache2 projectCache
        , IActivityState activityState
        , IProjectStorageState projectStorageState
        , IProjectOperationsService projectOperations
    )
    {
        this._statusMonitor = statusMonitor;
        this._textStream = textStream;
        this._sessionService = sessionService;
        this._pausable = pausable;
        this._projectCache = projectCache;
        this._activityState = activityState;
        this._projectStorageState = projectStorageState;
        this._projectOperations = projectOperations;
        // The worker is given this handler instance, so it keeps a reference back to it.
        this._worker = new NamedWorker(StringResolver.ResolveString(-1973053691), this,
            StringResolver.ResolveString(-1973053477));
    }

    /// <summary>
    /// Explicit interface implementation, so it can only be reached through an IIpcHandler
    /// reference.
    /// </summary>
    IpcResult IIpcHandler.HandleMessage(IpcMessage message)
    {
        return ExecuteIPC(message);
    }

    private IpcResult ExecuteIPC(IpcMessage message)
    {
        // A null message gets an error result, not an exception; ReturnValues is still a non-null
        // empty dictionary.
        if (message == null)
        {
            return new IpcResult
            {
                ReturnValues = new Dictionary<string, string>(),
                ErrorMessage = StringResolver.ResolveString(-1973151889)
            };
        }

        // The match is exact and case-sensitive. Any other sender, including a null SenderName,
        // gets an error whose text contains that sender name (empty when null).
        if (message.SenderName == "MappingGui")
        {
            return handleIpcMessage(message.MethodName, message.Parameters);
        }

        return new IpcResult
        {
            ReturnValues = new Dictionary<string, string>(),
            ErrorMessage = StringResolver.ResolveString(-1973151972) +
                           message.SenderName +
                           StringResolver.ResolveString(-1973155643)
        };
    }

    private IpcResult handleIpcMessage(string methodName, Dictionary<string, string> message)
    {
        // Two names are matched as literals here; the rest are compared one after another with
        // resolved strings below, and the first match wins. Unmatched names fall through to the
        // error at the end.
        switch (methodName)
        {
            case "ReceiveProjectLocationFromIPC":
                return ReceiveProjectLocationFromIPC(message);
            case "ReceiveLocationsFromIPC":
                return receiveLocationsFromIPC(message);
        }

        if (methodName == StringResolver.ResolveString(-1973053814))
        {
            return SaveProject(message);
        }

        if (methodName == StringResolver.ResolveString(-1973053799))
        {
            return ResolveDevice(message);
        }

        if (methodName == StringResolver.ResolveString(-1973054164))
        {
            return ClearSession(message);
        }

        if (methodName == StringResolver.ResolveString(-1973054146))
        {
            // GetServiceIdentifiers builds an already-completed task with Task.FromResult, so
            // .Result returns immediately and does not block.
            return GetServiceIdentifiers().Result;
        }

        if (methodName == StringResolver.ResolveString(-1973053877))
        {
            return Resume(message);
        }

        if (methodName == StringResolver.ResolveString(-1973053782))
        {
            return Pause(message);
        }

        // The unknown method name is placed between two resolved text fragments in the error
        // message.
        return new IpcResult
        {
            ErrorMessage = StringResolver.ResolveString(-1973155631) +
                           methodName +
                           StringResolver.ResolveString(-1973155706),
            ReturnValues = new Dictionary<string, string>()
        };
    }

    private IpcResult ReceiveProjectLocationFromIPC(Dictionary<string, string> arg)
    {
        // Only the key's presence is checked; a present key with a null or empty value passes on
        // to OpenProjectAsync.
        if (arg.ContainsKey("location") == false)
        {
            return new IpcResult
            {
                ErrorMessage = StringResolver.ResolveString(-1973155695),
                ReturnValues = new Dictionary<string, string>()
            };
        }

        var location = arg["location"];

        // The local function captures location and runs only when the scheduler invokes it.
        async Task OpenProjectFromIpc()
        {
            await this._projectCache.OpenProjectAsync(location);
        }

        SchedulerBridge.ScheduleTaskFunc(OpenProjectFromIpc);
        // This returns before the project is opened, so a failure inside OpenProjectAsync does not
        // show up in this result.
        return VoidSuccessIpcResult();
    }

    private IpcResult receiveLocationsFromIPC(Dictionary<string, string> arg)
    {
        // The four keys are checked in order and the first missing one decides the error; for
        // example, if both zone and unit are missing, the zone error is returned.
        if (arg.ContainsKey("location") == false)
        {
            return new IpcResult
            {
                ErrorMessage = StringResolver.ResolveString(-1973155722),
                ReturnValues = new Dictionary<string, string>()
            };
        }

        if (arg.ContainsKey("zone") == false)
        {
            return new IpcResult
            {
                ErrorMessage = StringResolver.ResolveString(-1973155362),
                ReturnValues = new Dictionary<string, string>()
            };
        }

        if (arg.ContainsKey("hemisphere") == false)
        {
            return new IpcResult
            {
                ErrorMessage = StringResolver.ResolveString(-1973155398),
                ReturnValues = new Dictionary<string, string>()
            };
        }

        if (arg.ContainsKey("unit") == false)
        {
            return new IpcResult
            {
                ErrorMessage = StringResolver.ResolveString(-1973155548),
                ReturnValues = new Dictionary<string, string>()
            };
        }

        var location = arg["location"];
        var zone = arg["zone"];
        var hemisphere = arg["hemisphere"];
        var unit = arg["unit"];

        async Task OpenProjectWithLocationsFromIpc()
        {
            // The arguments are passed as location, unit, zone, hemisphere, which is not the order
            // in which they were checked above.
            await this._projectOperations.OpenTerrainAsync(location, unit, zone, hemisphere);
        }

        SchedulerBridge.ScheduleTaskFunc(OpenProjectWithLocationsFromIpc);
        return VoidSuccessIpcResult();
    }

    /// <summary>
    /// ClearSession, ResolveDevice, SaveProject, Resume and Pause all ignore their parameters and
    /// only queue their matching async method.
    /// </summary>
    private IpcResult ClearSession(Dictionary<string, string> arg)
    {
        SchedulerBridge.ScheduleTaskFunc(this.ClearSessionAsync);
        return VoidSuccessIpcResult();
    }

    private IpcResult ResolveDevice(Dictionary<string, string> arg)
    {
        SchedulerBridge.ScheduleTaskFunc(this.ResolveDeviceAsync);
        return VoidSuccessIpcResult();
    }

    /// <summary>
    /// Saves the open project on the scheduler; the request parameters are ignored.
    /// </summary>
    private IpcResult SaveProject(Dictionary<string, string> arg)
    {
        SchedulerBridge.ScheduleTaskFunc(this.SaveProjectAsync);
        return VoidSuccessIpcResult();
    }

    private IpcResult Resume(Dictionary<string, string> arg)
    {
        SchedulerBridge.ScheduleTaskFunc(this.ResumeAsync);
        return VoidSuccessIpcResult();
    }

    private IpcResult Pause(Dictionary<string, string> arg)
    {
        SchedulerBridge.ScheduleTaskFunc(this.PauseAsync);
        return VoidSuccessIpcResult();
    }

    /// <summary>
    /// A null ErrorMessage together with an empty dictionary is the success shape shared by all the
    /// queued handlers.
    /// </summary>
    private static IpcResult VoidSuccessIpcResult()
    {
        return new IpcResult
        {
            ErrorMessage = null,
            ReturnValues = new Dictionary<string, string>()
        };
    }

    private async Task SaveProjectAsync()
    {
        await this._projectCache.SaveCurrentProjectAsync();
    }

    /// <summary>
    /// The synchronous Clear is wrapped in a completed task so it fits the Task-returning delegate
    /// that the scheduler expects.
    /// </summary>
    private Task ClearSessionAsync()
    {
        this._sessionService.Clear();
        return Task.CompletedTask;
    }

    private async Task ResolveDeviceAsync()
    {
        // The device id comes from the text stream, not the IPC parameters. Guid.Parse throws on
        // non-GUID text, and that throw happens inside the queued task, after the IPC reply was
        // sent.
        var deviceId = Guid.Parse(await this._textStream.ReadTextAsync());
        await this._sessionService.Close(deviceId);
    }

    private Task<IpcResult> GetServiceIdentifiers()
    {
        // The "defaultProjectLocation" entry holds the JSON of IsActive(), and "defaultPcName"
        // holds the JSON of Validate().
        var projectLocation = JsonHelper2.Serialize(this._activityState.IsActive());
        var pcNameString = JsonHelper2.Serialize(this._statusMonitor.Validate());
        // An empty location becomes null, so the receiver sees null for both null and empty.
        // GetLocation is called a second time to get the returned value.
        var viewModelJsonString = string.IsNullOrEmpty(
            this._projectStorageState.GetLocation())
            ? null
            : this._projectStorageState.GetLocation();

        var serviceIdenitfiersReturnDictionary = new Dictionary<string, string>
        {
            { "defaultProjectLocation", projectLocation },
            { "serviceStateJson", viewModelJsonString },
            { "defaultPcName", pcNameString }
        };

        var returnValue = Task.FromResult(new IpcResult
        {
            ErrorMessage = null,
            ReturnValues = serviceIdenitfiersReturnDictionary
        });
        return returnValue;
    }

    /// <summary>
    /// Resume and Pause run synchronously and are wrapped as completed tasks, like
    /// ClearSessionAsync.
    /// </summary>
    private Task ResumeAsync()
    {
        this._pausable.Resume();
        return Task.CompletedTask;
    }

    private Task PauseAsync()
    {
        this._pausable.Pause();
        return Task.CompletedTask;
    }
}
