/*
 * Hosts the main ribbon window: once per type it sets process-wide WPF popup alignment, merges
 * shared styles and applies the culture, and per instance it exposes key, interaction and
 * first-load streams. Key events flow from the window's KeyDown/KeyUp through replayed switcher
 * subjects, so subscribers follow whichever source was pushed last. Any preview mouse or key press
 * anywhere in the window emits on the interaction stream. The window stays hidden until the first
 * ribbon view is installed, and closing goes through the backstage view model's exit check before
 * shutdown.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.WPF.View.Ribbon;
using DorveTo.Vs.WPF.View.ProfileLine;
using DorveTo.Core.WPF.View.View.Progress;
using Viewport3D = DorveTo.Core.WPF.View.View.Viewport3D.Viewport3D;
using DorveTo.Vs.WPF.ViewModel.Main;
using Fluent;
using DorveTo.Vs.WPF.View.MiddleView;

namespace DorveTo.Vs.WPF.View.Ribbon;

[SuppressMessage("ReSharper", "ClassCanBeSealed.Global")]
// ReSharper disable once InconsistentNaming (XAML file)
public partial class VsMainView : RibbonWindow, IMainView, IMainViewComponentService
{
    /// <summary>
    /// Replaying one value lets a subscriber that arrives after a source was pushed still receive
    /// it; Switch then forwards only events from the newest source and drops the previous one.
    /// </summary>
    private readonly ISubject<IObservable<KeyEventArgs>> _keyDownEventSourceSwitcher =
        new ReplaySubject<IObservable<KeyEventArgs>>(1);
    private readonly ISubject<IObservable<KeyEventArgs>> _keyUpEventSourceSwitcher =
        new ReplaySubject<IObservable<KeyEventArgs>>(1);

    /// <summary>
    /// Null when SystemParameters has no non-public static field of this name, in which case
    /// alignment is never changed.
    /// </summary>
    private static readonly FieldInfo? MenuDropAlignmentField =
        typeof(SystemParameters).GetField(nameof(SystemParameters.MenuDropAlignment),
            BindingFlags.NonPublic | BindingFlags.Static);

    /// <summary>
    /// A plain Subject: only subscribers present when the first ribbon view is set see true; later
    /// ones get only completion.
    /// </summary>
    private readonly Subject<bool> _fullViewFirstLoadedObservable = new();
    private readonly Subject<ObservableBoolean> _interactingWithAppEmitter = new();
    private Viewport3D? _viewPort3D;
    private RibbonViewBase? _activeRibbonView;
    private bool _isExitConfirmed;
    private readonly IObservable<KeyEventArgs> _keyDownEventSource;
    private readonly IObservable<KeyEventArgs> _keyUpEventSource;

    /// <summary>
    /// Runs once before the first instance, so Application.Current must already exist for the
    /// resource merge.
    /// </summary>
    static VsMainView()
    {
        EnsureStandardPopupAlignment();
        SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;
        AddResourceDictionaries();
        
        // Applied here so the instance constructor reads the resulting CurrentCulture.
        CultureHelper.ApplyCulture();
    }

    public VsMainView()
    {
        // Set before InitializeComponent so XAML bindings format values with the current culture
        // instead of WPF's default en-US language.
        Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);

        InitializeComponent();

        _keyDownEventSource = _keyDownEventSourceSwitcher
            .Switch();
        _keyUpEventSource = _keyUpEventSourceSwitcher
            .Switch();

        Application.Current.MainWindow = this;

        // Fixes blank window display
        Show();
        Hide();
        
        // Order against subscriptions does not matter, because the replay hands this source to
        // later subscribers too.
        _keyDownEventSourceSwitcher.OnNext(GetKeyDownEventSourceFrom(this));
        _keyUpEventSourceSwitcher.OnNext(GetKeyUpEventSourceFrom(this));
        
        // Makes the background brush findable by the name "Background" in this window's name
        // scope.
        RegisterName(nameof(Background), Background);
    }

    private static void SystemParameters_StaticPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        EnsureStandardPopupAlignment();
    }

    private static void EnsureStandardPopupAlignment()
    {
        // Acts only when menus drop right-aligned (true) and the field was found; otherwise
        // nothing changes.
        if (SystemParameters.MenuDropAlignment && MenuDropAlignmentField is not null)
        {
            MenuDropAlignmentField.SetValue(null, false);
        }
    }

    public VsMiddleView MiddleView =>
        MiddleViewControl;

    IObservable<ObservableBoolean> IMainView.InteractingWithAppObservable =>
        _interactingWithAppEmitter;

    public ProgressBarEmbeddedView ProgressBarEmbeddedView =>
        MiddleView.ProgressBarEmbeddedView;
    
    public ProjectLoadingProgressView ProjectLoadingProgressView =>
        MiddleView.ProjectLoadingProgressView;

    public RibbonViewBase AppProfileRibbonView =>
        _activeRibbonView;

    public void SetViewPort3D(Viewport3D viewPort3D)
    {
        _viewPort3D = viewPort3D;
        MiddleViewControl.SetViewPort3D(viewPort3D);
        
        // Each call adds another handler, so repeated calls forward the rendered signal to every
        // viewport passed in.
        ContentRendered += (_, _) => viewPort3D.SetWindowContentRendered();
    }

    IMainView IMainView.ActiveMainView =>
        this;

    public bool HasActiveMainView =>
        true;

    public IObservable<KeyEventArgs> KeyDownEventSource =>
        _keyDownEventSource;

    public IObservable<KeyEventArgs> KeyUpEventSource =>
        _keyUpEventSource;

    public IObservable<bool> FullViewFirstLoadedObservable =>
        _fullViewFirstLoadedObservable;

    void IMainView.ShowProjectReprojectingView(bool isVisible)
    {
    }

    public void SetAppProfileRibbonView(
        IRibbonViewHost appProfileRibbonView)
    {
        // Throws InvalidCastException for hosts that are not a RibbonViewBase.
        var appProfileRibbonView1 = (RibbonViewBase) appProfileRibbonView;
        // ReSharper disable once SimplifyConditionalTernaryExpression
        var isFirstView = _activeRibbonView is null ? true : false;
        
        // WPF lets an element have only one parent, so adding it below would fail while it still
        // sits in another panel.
        if (VisualTreeHelper.GetParent(appProfileRibbonView1) is Panel panel)
        {
            panel.Children.Remove(appProfileRibbonView1);
        }

        RibbonViewHost.Children.Add(appProfileRibbonView1);
        _activeRibbonView = appProfileRibbonView1;

        if(isFirstView)
        {
            // Emits once and completes, so later ribbon swaps never re-signal.
            _fullViewFirstLoadedObservable.OnNext(true);
            _fullViewFirstLoadedObservable.OnCompleted();
            // The window was hidden since construction; it is first shown maximized here.
            Show();
            Visibility = Visibility.Visible;
            WindowState = WindowState.Maximized;
        }
    }
    
    /// <summary>
    /// Requires SetViewPort3D to have run first, otherwise the null-forgiving access throws.
    /// </summary>
    public System.Threading.Tasks.Task UnloadViewPort3D() => _viewPort3D!.Unload();

    /// <summary>
    /// The close is always cancelled first, because the handler returns at the first await and WPF
    /// reads e.Cancel then. Once the exit is confirmed the application shuts down, which closes the
    /// window again; that close goes through.
    /// </summary>
    protected override async void OnClosing(CancelEventArgs e)
    {
        if (_isExitConfirmed)
        {
            base.OnClosing(e);
            return;
        }

        // Firstly, check exit conditions.
        e.Cancel = true;
        var shouldExitApplication =
            await ((VsMainViewModel)DataContext).BackstageViewModel.ExitApplication();
        if (!shouldExitApplication)
        {
            return;
        }

        // Set before awaiting shutdown, because shutdown closes the window again and that nested
        // OnClosing must take the early branch.
        _isExitConfirmed = true;
        await ((VsMainViewModel)DataContext).BackstageViewModel.ShutdownApplication();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);

        // The presentation source exists only from OnSourceInitialized on, which is why
        // registration happens here and not in the constructor.
        var source = PresentationSource.FromVisual(this);
        CursorLocator.AddHandler(source, ShowMe);
        CursorLocator.Attach(source);
    }

    private static void AddResourceDictionaries()
    {
        // http://stackoverflow.com/a/13748162
        // http://stackoverflow.com/a/25248738

        var resources1 = new ResourceDictionary
        {
            Source = new Uri(
                "pack://application:,,,/DorveTo;component/View/Style/Color/Size/Scrolling.xaml",
                UriKind.Absolute)
        };
        // Merged in this order; on duplicate keys the later dictionary wins.
        Application.Current.Resources.MergedDictionaries.Add(resources1);

        var resources2 = new ResourceDictionary
        {
            Source = new Uri(
                "pack://application:,,,/DorveTo;component/View/Style/Theme/Theme.xaml",
                UriKind.Absolute)
        };
        Application.Current.Resources.MergedDictionaries.Add(resources2);

        var resources3 = new ResourceDictionary
        {
            Source = new Uri(
                "pack://application:,,,/DorveTo;component/View/Style/Control/VsFluentControl.xaml",
                UriKind.Absolute)
        };
        Application.Current.Resources.MergedDictionaries.Add(resources3);

        var resources4 = new ResourceDictionary
        {
            Source = new Uri(
                "pack://application:,,,/DorveTo;component/View/Style/Control/VsWpfControlProperty.xaml",
                UriKind.Absolute)
        };
        Application.Current.Resources.MergedDictionaries.Add(resources4);

        var resources5 = new ResourceDictionary
        {
            Source = new Uri(
                "pack://application:,,,/DorveTo;component/View/Style/Control/VsWpfControlStyle.xaml",
                UriKind.Absolute)
        };
        Application.Current.Resources.MergedDictionaries.Add(resources5);
    }

    /// <summary>
    /// FromEvent attaches a handler per subscription and removes it on dispose, dropping the sender
    /// and passing only the args.
    /// </summary>
    private static IObservable<KeyEventArgs> GetKeyDownEventSourceFrom(
        VsMainView mainView) =>
        Observable.FromEvent<KeyEventHandler, KeyEventArgs>(
            ev => (_, args) => ev(args), h => mainView.KeyDown += h,
            h => mainView.KeyDown -= h);

    private static IObservable<KeyEventArgs> GetKeyUpEventSourceFrom(
        VsMainView mainView) =>
        Observable.FromEvent<KeyEventHandler, KeyEventArgs>(
            ev => (_, args) => ev(args), h => mainView.KeyUp += h,
            h => mainView.KeyUp -= h);

    private void ShowMe()
    {
        // Queued at Background priority, so it runs after pending input and render work.
        Application.Current.Dispatcher.BeginInvoke(
            DispatcherPriority.Background,
            new Action(() =>
            {
                // Maximized and Normal are kept as they are; any other state, such as Minimized,
                // is restored as Maximized before activation.
                if (WindowState == WindowState.Maximized)
                {
                    WindowState = WindowState.Maximized;
                }
                else if (WindowState == WindowState.Normal)
                {
                    WindowState = WindowState.Normal;
                }
                else
                {
                    WindowState = WindowState.Maximized;
                }

                Activate();
            })
        );
    }

    /// <summary>
    /// Returns null while MiddleViewControl has not been created yet.
    /// </summary>
    ProfileLineView? IMainViewComponentService.GetProfileLineView() =>
        MiddleViewControl?.ProfileLineViewControl;

    /// <summary>
    /// Preview events tunnel from the window down, so this fires for any press inside it, even one
    /// a child control handles.
    /// </summary>
    private void VsMainView_OnPreviewMouseDown(object sender, MouseButtonEventArgs e) =>
        _interactingWithAppEmitter.OnNext(ObservableBoolean.Default);

    private void VsMainView_OnPreviewKeyDown(object sender, KeyEventArgs e) =>
        _interactingWithAppEmitter.OnNext(ObservableBoolean.Default);
}
