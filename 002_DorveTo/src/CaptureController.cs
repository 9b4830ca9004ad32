/*
 * Tracks whether the window is shown, topmost and capturing, and keeps the form section visible
 * only when all three allow a reset. Reset runs a fixed, traced startup sequence and then emits on
 * the ready stream. BeginCapture sets the capturing flag and returns a handle: its capture
 * delegate renders into a bitmap, and its release delegate restores the window frame, ends the
 * batch and resumes graphics. Graphics settings are turned into a pixel budget and a factor that
 * are pushed to the value cache.
 */
using System;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Graphics;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Common.Toolkit.Observable;

/// <summary>
/// 截图控制器：显示状态、窗口状态、图形设置与截图流程
/// </summary>
internal sealed class CaptureController : IVisibility, IFlagSource3, IResettable2, IWindowController, IRecordingStatus,
    IGraphicsState, DialogService {
    private readonly IImageLoader _imageLoader;
    private readonly IGraphicsController _graphicsController;
    private readonly BlockSource _blockSource;
    private readonly IRefreshable6 _refreshable;
    private readonly IStartable3 _startable;
    private readonly IBatchControl _batchControl;
    private readonly IGeometryEditor _geometryEditor;
    private readonly ITracingScope _tracingScope;
    private readonly IFormSection _formSection;
    private readonly ValueCache _valueCache;

    /// <summary>
    /// These three flags decide CanReset, so each place that changes one of them calls
    /// UpdateVisibility afterwards.
    /// </summary>
    private bool _isShown;
    private bool _isTopmost;
    private bool _isCapturing;
    /// <summary>
    /// Set only by MoveWindow and reapplied when a capture handle is released, so releasing a
    /// capture before any MoveWindow passes null to ApplySettings.
    /// </summary>
    private FrameSource _frameSource;
    private GraphicsSetting _graphicsSetting;
    private readonly IObservable<bool> _readyStatus;
    /// <summary>
    /// Plain subjects keep no current value, so subscribers see only values emitted after they
    /// subscribe; _readyStatus is this same subject exposed read-only.
    /// </summary>
    private readonly ISubject<bool> _readySubject = new Subject<bool>();
    private readonly ISubject<bool> _shownSubject = new Subject<bool>();
    private readonly ISubject<bool> _hiddenSubject = new Subject<bool>();

    /// <summary>构造函数，初始化依赖并创建可观测的就绪状态流。</summary>
    public CaptureController(IImageLoader imageLoader, IGraphicsController graphicsController, BlockSource blockSource,
        IRefreshable6 refreshable, IStartable3 startable, IBatchControl batchControl, IGeometryEditor geometryEditor,
        ITracingScope tracingScope, IFormSection formSection, ValueCache valueCache) {
        _imageLoader = imageLoader;
        _graphicsController = graphicsController;
        _blockSource = blockSource;
        _refreshable = refreshable;
        _startable = startable;
        _batchControl = batchControl;
        _geometryEditor = geometryEditor;
        _tracingScope = tracingScope;
        _formSection = formSection;
        _valueCache = valueCache;
        _isShown = false;
        _isCapturing = false;
        _readyStatus = _readySubject;
    }

    /// <summary>就绪状态流</summary>
    public IObservable<bool> ObserveFlag() => _readyStatus;

    IObservable<bool> IFlagSource3.OnShown() => _shownSubject;

    IObservable<bool> IFlagSource3.OnHidden() => _hiddenSubject;

    /// <summary>置顶、已显示且未在截图时才可重置。</summary>
    private bool CanReset() {
        // Reset is allowed only in the one state where the window is topmost, shown and not
        // capturing.
        return _isTopmost && _isShown && !_isCapturing;
    }

    IObservable<ObservableBoolean> IGraphicsState.StateChanges() => _formSection.ObserveChanges();

    void IVisibility.Show() {
        _blockSource.Release();
        _graphicsController.Shutdown();
        // The flag is set before UpdateVisibility so the form section sees the new state, and
        // OnShown subscribers are notified last.
        _isShown = true;
        UpdateVisibility();
        _shownSubject.OnNext(true);
    }

    void IVisibility.Hide() {
        _isShown = false;
        UpdateVisibility();
        _hiddenSubject.OnNext(true);
    }

    void IResettable2.Reset() {
        // The steps run in this order, each in its own tracing scope, and ready is emitted only
        // after both refreshes. When reset is not allowed, the caller blocks for 100 ms and
        // nothing is emitted.
        if (CanReset()) {
            using (_tracingScope.BeginScope(StringResolver.ResolveString(-1973129160))) {
                _startable.Start();
            }
            using (_tracingScope.BeginScope(StringResolver.ResolveString(-1973128749))) {
                _blockSource.Release();
            }
            using (_tracingScope.BeginScope(StringResolver.ResolveString(-1973128723))) {
                _geometryEditor.Reset();
            }
            using (_tracingScope.BeginScope(StringResolver.ResolveString(-1973128705))) {
                _batchControl.BeginBatch();
            }
            using (_tracingScope.BeginScope(StringResolver.ResolveString(-1973128820))) {
                _graphicsController.Initialize();
            }
            using (_tracingScope.BeginScope(StringResolver.ResolveString(-1973128794))) {
                _geometryEditor.Refresh();
                _refreshable.Refresh();
                _readySubject.OnNext(true);
            }
        }
        else {
            Thread.Sleep(100);
        }
    }

    ICaptureHandle DialogService.BeginCapture() {
        // Only one capture may be open at a time, so a second call before the release delegate
        // runs throws. Setting the flag makes CanReset false, which hides the form section.
        if (_isCapturing) {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973128784));
        }
        _isCapturing = true;
        UpdateVisibility();
        // The release delegate clears the flag first, so later CaptureImage calls through the same
        // handle return false.
        return new CaptureHandle(CaptureImage, () => {
            _isCapturing = false;
            _formSection.ApplySettings(_frameSource);
            _batchControl.EndBatch();
            _graphicsController.Resume();
            UpdateVisibility();
        });
    }

    void IWindowController.SetTopmost(bool topmost) {
        _isTopmost = topmost;
        UpdateVisibility();
    }

    void IWindowController.MoveWindow(nint handle, int width, int height) {
        // The new frame is applied at once and kept so that it can be restored after a capture.
        // Its callback sends the window handle to the value cache asynchronously.
        _frameSource = new FrameSource(handle, width, height, () => _valueCache.SetCashOnUiAsync(handle));
        _formSection.ApplySettings(_frameSource);
    }

    string IGraphicsState.GetTitle() => _formSection.GetTitle();

    string IGraphicsState.GetSubtitle() => _formSection.GetCaption();

    string IGraphicsState.GetFooter() => _formSection.GetHelpText();

    string IGraphicsState.GetCaption() => _formSection.GetFooter();

    /// <summary>应用图形设置</summary>
    /// <param name="graphicsSetting">图形设置</param>
    void IGraphicsState.ApplySetting(GraphicsSetting graphicsSetting) {
        _graphicsSetting = graphicsSetting;
        _graphicsController.ApplyGraphicsSetting(graphicsSetting);

        // For example, Normal gives 1920*1200 = 2,304,000 with factor 1, and Low gives 2,073,600
        // with factor 1.2. A value outside the three members throws, but only after the setting
        // has been stored and passed to the controller.
        var imageScale = GetImageScale(graphicsSetting);
        var qualityFactor = GetQualityFactor(graphicsSetting);
        _valueCache.SetValueOnUi(imageScale, qualityFactor);

        var mode = IsHighQuality(graphicsSetting);
        _formSection.SetEnabled(mode);
    }

    /// <summary>根据图形质量判断是否启用高质量模式。</summary>
    private static bool IsHighQuality(GraphicsSetting qualitySetting) {
        // Low turns the form section off, while Normal and High turn it on.
        return qualitySetting switch {
            GraphicsSetting.Low => false,
            GraphicsSetting.Normal or GraphicsSetting.High => true,
            _ => throw new ArgumentOutOfRangeException(nameof(qualitySetting), qualitySetting, null)
        };
    }

    /// <summary>
    /// Returns a pixel count: High is 4096*2160 = 8,847,360.
    /// </summary>
    private static int GetImageScale(GraphicsSetting qualitySetting) {
        switch (qualitySetting) {
            case GraphicsSetting.Low:
                return 1920 * 1080;
            case GraphicsSetting.Normal:
                return 1920 * 1200;
            case GraphicsSetting.High:
                return 4096 * 2160;
            default:
                throw new ArgumentOutOfRangeException(nameof(qualitySetting), qualitySetting, null);
        }
    }

    private static double GetQualityFactor(GraphicsSetting qualitySetting) {
        return qualitySetting switch {
            GraphicsSetting.Low => 1.2,
            GraphicsSetting.Normal or GraphicsSetting.High => 1,
            _ => throw new ArgumentOutOfRangeException(nameof(qualitySetting), qualitySetting, null)
        };
    }

    /// <summary>按指定尺寸渲染并保存截图，返回是否保存成功。</summary>
    private bool CaptureImage(string path, int width, int height) {
        var saved = false;
        // Without an open capture, nothing is loaded and the method returns false.
        if (_isCapturing) {
            Bitmap2 bitmap = _imageLoader.Load(width, height);
            // While the bitmap is locked, the form section renders into its handle with a frame
            // callback that does nothing. The batch ends and graphics are suspended before the
            // lock is released.
            using (IHandleProvider provider = bitmap.Lock(false)) {
                _formSection.ApplySettings(new FrameSource(provider.GetHandle(), bitmap.Width, bitmap.Height,
                    () => Task.CompletedTask));
                _batchControl.EndBatch();
                _graphicsController.Suspend();
                _formSection.Reset();
            }
            // Saving happens only after the lock has been disposed.
            saved = bitmap.Save(path, Colors.Black, 75);
        }
        return saved;
    }

    private void UpdateVisibility() {
        _formSection.SetVisible(CanReset());
    }
}
