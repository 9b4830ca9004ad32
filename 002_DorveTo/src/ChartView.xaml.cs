/*
 * Saves or copies two kinds of image. One is a colour map rendered with the current dirty flag,
 * the other is the viewport's colour matrix. The copy paths hand the matrix to a sink, and the
 * save paths write a JPEG to a path from the text service. Each path shows a success toast only
 * after that step completes. A separate enabled stream is recomputed whenever the toggle state or
 * the selected index emits.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using PostSharp.Patterns.Threading;
using DorveTo.Core.Common.Domain.ToastNotification;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Resources.L10N.Common;

[DispatcherObject]
internal sealed class ProfileController : IAsyncSession, IBooleanObservable
{
    private readonly IImageLoader _imageLoader;

    private readonly ITextService _textService;

    private readonly IColorMatrixSink _colorMatrixSink;

    private readonly IIndexSource _indexSource;

    private readonly IColorMapProvider _colorMapProvider;

    private readonly IToggleState _toggleState;

    private readonly IToastPresenter _notificationManager;

    private readonly IColorMatrixProvider _viewportImageProvider;

    private readonly IDirtyCheck _dirtyCheck;

    private readonly IObservable<bool> _canSave;

    /// <summary>
    /// Receives every recomputed flag, including repeats; an enabled value exists only after one of
    /// the two sources first emits.
    /// </summary>
    private readonly ISubject<bool> _canSaveSubject = new Subject<bool>();

    public ProfileController(
        IImageLoader imageLoader,
        ITextService textService,
        IColorMatrixSink colorMatrixSink,
        IIndexSource indexSource,
        IColorMapProvider colorMapProvider,
        IToggleState toggleState,
        IToastPresenter notificationManager,
        IColorMatrixProvider viewportImageProvider,
        IDirtyCheck dirtyCheck)
    {
        _imageLoader = imageLoader;
        _textService = textService;
        _colorMatrixSink = colorMatrixSink;
        _indexSource = indexSource;
        _colorMapProvider = colorMapProvider;
        _toggleState = toggleState;
        _notificationManager = notificationManager;
        _viewportImageProvider = viewportImageProvider;
        _dirtyCheck = dirtyCheck;
        // Duplicates are dropped, so the emissions true, true, false reach subscribers as true,
        // false.
        _canSave = _canSaveSubject.DistinctUntilChanged();

        // The emitted values are ignored; any emission from either source triggers a full
        // recomputation from current state. The subscriptions are not kept, so they are never
        // disposed here.
        _toggleState.ToggleStream().Subscribe(x => UpdateCanSave());
        _indexSource.ObserveSelectedIndex().Subscribe(x => UpdateCanSave());
    }

    IObservable<bool> IBooleanObservable.ObserveEnabled() => _canSave;

    async Task IAsyncSession.FlushAsync()
    {
        string filename = $"{StringResources.Image}.jpg";

        // A null or empty result stops the save before any image is rendered, so no toast appears.
        string path = await _textService.Apply(filename, 1, false);

        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        Color[,] image = await GetProfileImageAsync();

        // The success toast appears only when an image was produced and saving it as JPEG
        // succeeds; a failed or empty render ends silently.
        if (image != null && _imageLoader.Load(image).Save(path, Colors.Black, 75))
        {
            await _notificationManager.ShowToastAsync(ToastNotificationType.Success,
                MessageResources.SaveProfile_SuccesToast);
        }
    }

    async Task IAsyncSession.RestartAsync()
    {
        Color[,] image = await GetProfileImageAsync();

        if (image != null)
        {
            // The toast is awaited only after the sink accepts the matrix; a null render skips
            // both.
            _colorMatrixSink.SetColorMatrix(image);
            await this._notificationManager.ShowToastAsync(ToastNotificationType.Success,
                MessageResources.CopyProfile_SuccesToast);
        }
    }

    async Task IAsyncSession.BeginAsync()
    {
        // The viewport matrix is read directly, without consulting the dirty check used by the
        // colour-map paths.
        Color[,] image = await _viewportImageProvider.GetColorMatrixAsync();

        if (image != null)
        {
            _colorMatrixSink.SetColorMatrix(image);
            await this._notificationManager.ShowToastAsync(ToastNotificationType.Success,
                MessageResources.CopyViewport_SuccesToast);
        }
    }

    async Task IAsyncSession.EndAsync()
    {
        string filename = $"{StringResources.Image}.jpg";

        string path = await _textService.Apply(filename, 1, false);

        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        Color[,] image = await _viewportImageProvider.GetColorMatrixAsync();

        // This uses the same encoding arguments as the profile save. A null matrix or a failed
        // save ends without any notification.
        if (image != null && _imageLoader.Load(image).Save(path, Colors.Black, 75))
        {
            await this._notificationManager.ShowToastAsync(ToastNotificationType.Success,
                MessageResources.SaveViewport_SuccesToast);
        }
    }

    private void UpdateCanSave()
    {
        // Both conditions are required: toggled on with no selected index gives false, and a
        // selected index with the toggle off also gives false.
        bool canSave = _toggleState.IsToggled() && _indexSource.GetSelectedIndex().HasValue;
        _canSaveSubject.OnNext(canSave);
    }

    private async Task<Color[,]> GetProfileImageAsync()
    {
        // The dirty flag is read at call time, so each render reflects the state at the moment it
        // is requested.
        return await _colorMapProvider.GetColorMapAsync(_dirtyCheck.IsDirty());
    }
}
