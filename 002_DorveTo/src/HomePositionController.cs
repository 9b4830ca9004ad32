/*
 * Maps the IPlaybackController calls onto camera flight and home-position actions, mostly by
 * forwarding each call to one private method that drives the flight controller. The home position
 * is shared state: ConfirmHomeSetAsync stores the flight controller's current position in the
 * position provider, and FlyToHomePosition reads it back to fly there. Flying home runs both when
 * the subscribed flag source emits and when StopAsync schedules it. UpdateViewAsync builds a path
 * from the stored position items and hands it to the flight controller, while the speed and
 * smoothing calls adjust a flight already set up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Engine.Domain.Navigation;

internal sealed partial class HomePositionController : IPlaybackController
{
    private readonly IUnitSettings2 _unitSettings;
    private readonly IItemReceiver _itemReceiver;
    private readonly IFlightController _flightController;
    private readonly IDocumentModel _documentModel;
    private readonly IListSelection _listSelection;
    private readonly IFileDialogService _fileDialogService;
    private readonly IProjectItemNamer _projectItemNamer;
    private readonly IPositionProvider _positionProvider;
    private readonly IItemFactory _itemFactory;
    private readonly IIdConverter _idConverter;
    private readonly IItemCollection3 _itemCollection;
    private readonly ICollectionQuery _collectionQuery;
    private readonly IEventStreamProvider _eventStreamProvider;
    private readonly IToastPresenter _toastPresenter;
    private readonly IViewportService _viewportService;

    public HomePositionController(IUnitSettings2 unitSettings, IItemReceiver itemReceiver, IFlightController flightController, IFlagSource3 flagSource, IDocumentModel documentModel, IListSelection listSelection, IFileDialogService fileDialogService, IProjectItemNamer projectItemNamer, IPositionProvider positionProvider, IItemFactory itemFactory, IIdConverter idConverter, IItemCollection3 itemCollection, ICollectionQuery collectionQuery, IEventStreamProvider eventStreamProvider, IToastPresenter toastPresenter, IViewportService viewportService)
    {
        _unitSettings = unitSettings;
        _itemReceiver = itemReceiver;
        _flightController = flightController;
        _documentModel = documentModel;
        _listSelection = listSelection;
        _fileDialogService = fileDialogService;
        _projectItemNamer = projectItemNamer;
        _positionProvider = positionProvider;
        _itemFactory = itemFactory;
        _idConverter = idConverter;
        _itemCollection = itemCollection;
        _collectionQuery = collectionQuery;
        _eventStreamProvider = eventStreamProvider;
        _toastPresenter = toastPresenter;
        _viewportService = viewportService;
        // Every emitted value, true or false, triggers a flight home. The flag source itself is
        // not kept, and the subscription handle is discarded, so it lives as long as the source
        // keeps it.
        System.ObservableExtensions.Subscribe<bool>(flagSource.OnShown(), new System.Action<bool>(OnFlagChanged));
    }

    System.Threading.Tasks.Task IPlaybackController.WaitForFramesAsync(int id)
    {
        return ReceiveItemAsync(id);
    }

    System.Threading.Tasks.Task IPlaybackController.StopAsync()
    {
        string message = StringResolver.ResolveString(-1973154830);
        ResourceLoader.CreateReader().tye(ResourceLoader.GetResourceStream(), ",9e;E-ROj#", new object[]{message});
        // The flight is queued through the scheduler rather than run inline, and the completed
        // task returns at once, so callers never wait for the camera to arrive.
        SchedulerBridge.ScheduleAsync(new System.Action(FlyToHomePosition));
        return System.Threading.Tasks.Task.CompletedTask;
    }

    System.Threading.Tasks.Task IPlaybackController.PauseAsync()
    {
        // This call creates a label at the current camera position; playback is not paused.
        return CreatePositionLabelAsync();
    }

    /// <summary>
    /// Speed and the loop flag are passed straight on to the fly-through.
    /// </summary>
    System.Threading.Tasks.Task IPlaybackController.SeekAsync(double speed, bool loop)
    {
        return UpdateViewAsync(speed, loop);
    }

    System.Threading.Tasks.Task IPlaybackController.SetVolumeAsync(double speed)
    {
        // The value sets flight speed after unit conversion, not volume.
        return SetSpeedAsync(speed);
    }

    System.Threading.Tasks.Task IPlaybackController.SetLoopAsync(bool smoothing)
    {
        // The flag turns flight smoothing on or off; looping is not affected.
        return SetSmoothingAsync(smoothing);
    }

    System.Threading.Tasks.Task IPlaybackController.ResumeAsync()
    {
        // This call stores the current camera position as home and shows a toast; it does not
        // resume playback.
        return ConfirmHomeSetAsync();
    }

    private void FlyToHomePosition()
    {
        Position a = _positionProvider.GetPosition();

        // With no home position stored, any flight in progress is cancelled instead of moving the
        // camera.
        if (a == null)
        {
            _flightController.Cancel();
            return;
        }

        // A view that looks nearly straight down keeps its current viewport mode; any other angle
        // needs the 3D view to show the tilt.
        if (!DorveTo.Core.Common.Domain.Navigation.NavigationHelper.CameraResultIsCloseToNadir(a.Rotation))
        {
            _viewportService.SetViewportMode(DorveTo.Core.Common.Domain.ViewportMode.ViewportMode.Mode3D);
        }

        // The location is added before the rotation, so both describe the same stop.
        _flightController.AddWaypoint(a.Location);
        _flightController.AddItem(a.Rotation);
    }

    private void OnFlagChanged(bool a)
    {
        FlyToHomePosition();
    }

    private System.Threading.Tasks.Task ReceiveItemAsync(int a)
    {
        IPropertyProvider b = _idConverter.FromId(a);

        // Ids the converter cannot map give null and are ignored without any error.
        if (b != null)
        {
            _itemReceiver.Receive(b);
        }

        return System.Threading.Tasks.Task.CompletedTask;
    }

    private System.Threading.Tasks.Task CreatePositionLabelAsync()
    {
        string message = StringResolver.ResolveString(-1973154924);
        ResourceLoader.CreateReader().tye(ResourceLoader.GetResourceStream(), ",9e;E-ROj#", new object[]{message});
        Position a = _flightController.GetPosition();
        string b = _projectItemNamer.GetTypeName(DorveTo.Core.Common.Domain.Project.ProjectItemType.Position);
        int? c = _projectItemNamer.GetTypeOrder(DorveTo.Core.Common.Domain.Project.ProjectItemType.Position);
        // The label gets the localized name and optional order of the Position item type, the
        // number of selected list items, the event stream index and the position read above.
        _itemFactory.CreatePositionLabel(b, c, _listSelection.GetSelectedCount(), _eventStreamProvider.GetIndex(), a);
        return System.Threading.Tasks.Task.CompletedTask;
    }

    /// <summary>
    /// Flies the camera through the stored positions in their numbered order, starting at the
    /// selected position (the first when none is selected). Speed is converted to feet as in
    /// SetSpeedAsync; the flight runs in the 3D view. With no stored position nothing happens.
    /// </summary>
    private System.Threading.Tasks.Task UpdateViewAsync(double speed, bool loop)
    {
        // Items without an order sort as int.MaxValue and stay in their original relative order,
        // because OrderBy is stable. Example: orders 2, null, 1 become 1, 2, null.
        List<PositionItem> items = _collectionQuery.GetItemsOrDefault<PositionItem>(null).OrderBy(item => item.GetOrder() ?? int.MaxValue).ToList();
        if (items.Count == 0)
        {
            return System.Threading.Tasks.Task.CompletedTask;
        }

        // FindIndex returns -1 when no item is found in the collection, and Math.Max turns that
        // into 0, so the flight starts at the first position.
        int startIndex = Math.Max(0, items.FindIndex(item => _itemCollection.ContainsBaseItem(item)));
        _viewportService.SetViewportMode(DorveTo.Core.Common.Domain.ViewportMode.ViewportMode.Mode3D);
        // Positions are passed in the sorted order, so startIndex points into that same list.
        _flightController.SetPath(items.Select(item => item.Position).ToList(), startIndex, loop, _unitSettings.VelocityToCore(speed));
        return System.Threading.Tasks.Task.CompletedTask;
    }

    private System.Threading.Tasks.Task SetSpeedAsync(double a)
    {
        // The speed is converted from the user's units into the core units before the flight
        // controller gets it.
        double b = _unitSettings.VelocityToCore(a);
        _flightController.SetSpeed(b);
        return System.Threading.Tasks.Task.CompletedTask;
    }

    private System.Threading.Tasks.Task SetSmoothingAsync(bool a)
    {
        _flightController.SetSmoothing(a);
        return System.Threading.Tasks.Task.CompletedTask;
    }

    private async System.Threading.Tasks.Task ConfirmHomeSetAsync()
    {
        string message = StringResolver.ResolveString(-1973154879);
        ResourceLoader.CreateReader().tye(ResourceLoader.GetResourceStream(), ",9e;E-ROj#", new object[]{message});

        // This stored value is what FlyToHomePosition later reads as home.
        _positionProvider.SetPosition(_flightController.GetPosition());

        // The toast is awaited only after the position is stored, so if storing throws, no success
        // toast appears.
        await _toastPresenter.ShowToastAsync(DorveTo.Core.Common.Domain.ToastNotification.ToastNotificationType.Success, DorveTo.Core.Resources.L10N.Common.MessageResources.HomePositionSet_SuccessToast);
    }
}
