using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;
using DorveTo.Core.Common.Domain.Graphics;
using DorveTo.Core.Common.Toolkit;
using DorveTo.Core.Common.Toolkit.Observable;

internal sealed class SurveyorViewModel : IGraphicsSettingsStore
{
    private readonly IColorMatrixSink _colorMatrixSink;
    private readonly IGraphicsState _graphicsState;
    private readonly EventBus _eventBus;
    private readonly IFileDialogService _fileDialogService;
    private readonly INameProvider _nameProvider;
    private readonly IAsyncCommands2 _commands;
    private readonly IObservable<GraphicsSetting> _graphicsSetting;

    public SurveyorViewModel(IColorMatrixSink colorMatrixSink, IGraphicsState graphicsState, EventBus eventBus,
        IFileDialogService fileDialogService, INameProvider nameProvider, IAsyncCommands2 commands)
    {
        _colorMatrixSink = colorMatrixSink;
        _graphicsState = graphicsState;
        _eventBus = eventBus;
        _fileDialogService = fileDialogService;
        _nameProvider = nameProvider;
        _commands = commands;
        // The stored setting, under the key SaveSetting writes; Normal until one is saved.
        _graphicsSetting = eventBus.Cache(DrawingSettingKey.GraphicsSetting, GraphicsSetting.Normal);
    }

    #region task lifetime

    [AutoPerfCallback]
    IObservable<string> IGraphicsSettingsStore.NameChanges()
    {
        // Each state change is mapped to the current name, and repeats are dropped, so subscribers
        // see a value only when the name actually differs from the previous one.
        return _graphicsState.StateChanges().Select(WhenTargetViewerChanged).DistinctUntilChanged();
    }

    [AutoPerfCallback]
    IObservable<GraphicsSetting> IGraphicsSettingsStore.SettingChanges() => _graphicsSetting;

    [AutoPerfCallback]
    Task IGraphicsSettingsStore.SaveSetting(GraphicsSetting value)
    {
        // This only publishes the setting on the bus and completes at once; any work by
        // subscribers is not awaited.
        _eventBus.SetCache(DrawingSettingKey.GraphicsSetting, value);
        return Task.CompletedTask;
    }

    [AutoPerfCallback]
    Task IGraphicsSettingsStore.SetName(string path)
    {
        _colorMatrixSink.SetColorMatrixPath(path);
        return Task.CompletedTask;
    }

    [AutoPerfCallback]
    Task IGraphicsSettingsStore.Reset()
    {
        _commands.ResetAsync();
        return Task.CompletedTask;
    }

    #endregion

    #region privates

    private void UpdateDrawingModeIfContourEnabled(string mode)
    {
        var drawingModes = _nameProvider.GetNames()
            .Select(m => m.ToLowerInvariant())
            .ToList();

        var modeLowered = mode.ToLowerInvariant();

        // Copying is requested only when there are at least two names, at least one of them fails
        // the pattern test that the current mode passes, and the mode contains the first resolved
        // string but not the second. All matching is case-insensitive because both sides are
        // lowered invariantly.
        if (drawingModes.Count > 1 &&
            drawingModes.Any(m => !m.Contains(StringResolver.ResolveString(-1973054399)) || m.Contains(StringResolver.ResolveString(-1973054379))) &&
            modeLowered.Contains(StringResolver.ResolveString(-1973054399)) &&
            !modeLowered.Contains(StringResolver.ResolveString(-1973054379)))
        {
            // The copy is posted to the scheduler rather than awaited, so this method returns
            // before the copy finishes and does not see any failure from it.
            SchedulerBridge.PostTaskFunc(RequestFileCopyAsync);
        }
    }

    private async Task RequestFileCopyAsync()
    {
        await _fileDialogService.CopyFileAsync(StringResolver.ResolveString(-1973054672), StringResolver.ResolveString(-1973054301));
    }

    /// <summary>
    /// The state argument is ignored; only the fact that a change happened matters here.
    /// </summary>
    private string WhenTargetViewerChanged(ObservableBoolean _)
    {
        return _graphicsState.GetTitle();
    }

    #endregion
}
