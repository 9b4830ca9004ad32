/*
 * Shows modal WPF dialogs while a busy scope stays open for the whole time each dialog is up.
 * Every overload builds a window in one of two ways: a caller-supplied factory, or a PopupWindow
 * around a new instance of T with a title (string or observable) and optionally a DataContext.
 * Each overload then runs the same steps: parent the window to the active main view if there is
 * one, clear Topmost, centre on screen when there is no owner, and block in ShowDialog. The busy
 * scope is disposed when ShowDialog returns or when any step throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DorveTo.Core.WPF.View.Ribbon;
using DorveTo.Core.WPF.View.View.Popup;

sealed class DialogService2 : IDialogService2
{
    readonly IBusyScope busyScope;
    readonly IMainView  mainView;

    public DialogService2( IBusyScope busyScope, IMainView mainView )
    {
        this.busyScope = busyScope;
        this.mainView  = mainView;
    }

    /// <summary>
    /// Returns null when no main view is active; otherwise ActiveMainView must be a Window, or the
    /// cast throws InvalidCastException.
    /// </summary>
    Window GetOwnerWindow() => 
        mainView.HasActiveMainView ? ( Window ) mainView.ActiveMainView : null;

    bool? IDialogService2.ShowDialog( Func< Window > createWindow )
    {
        // ShowDialog blocks until the window closes, so the scope covers the dialog's whole modal
        // lifetime, and the using block ends it even if creation throws.
        using( busyScope.Begin() )
        {
            var window = createWindow();
            var owner  = GetOwnerWindow();

            window.Owner   = owner;
            window.Topmost = false;

            // With no owner, WindowStartupLocation is set to CenterScreen; otherwise the window
            // keeps its own setting.
            if( owner == null )
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            return window.ShowDialog();
        }
    }

    bool? IDialogService2.ShowDialog< T >( string title )
    {
        using( busyScope.Begin() )
        {
            // The cast through object compiles for any T, but it fails at run time unless T is a
            // UserControl; T also needs a public parameterless constructor for Activator.
            var window = new PopupWindow( ( UserControl ) ( object ) Activator.CreateInstance< T >(), title );
            var owner  = GetOwnerWindow();

            window.Owner   = owner;
            window.Topmost = false;

            if( owner == null )
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            return window.ShowDialog();
        }
    }

    bool? IDialogService2.ShowDialog< T >( string title, object dataContext )
    {
        using( busyScope.Begin() )
        {
            var window = new PopupWindow( ( UserControl ) ( object ) Activator.CreateInstance< T >(), title );
            // The DataContext is set on the window, so the hosted control inherits it through WPF
            // property inheritance.
            window.DataContext = dataContext;

            var owner = GetOwnerWindow();

            window.Owner   = owner;
            window.Topmost = false;

            if( owner == null )
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            return window.ShowDialog();
        }
    }

    bool? IDialogService2.ShowDialog< T >( IObservable< string > title, object dataContext )
    {
        using( busyScope.Begin() )
        {
            var window = new PopupWindow( ( UserControl ) ( object ) Activator.CreateInstance< T >(), title );
            window.DataContext = dataContext;

            var owner = GetOwnerWindow();

            window.Owner   = owner;
            window.Topmost = false;

            if( owner == null )
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            return window.ShowDialog();
        }
    }
}
