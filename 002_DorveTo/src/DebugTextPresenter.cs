/*
 * Builds the view model's DebugText from two strings that are updated separately. One interface's
 * Handle replaces the leading part and the other's replaces the trailing part. Each call rebuilds
 * the whole text from both parts with a resolved string between them. The view model comes from
 * the injected factory on first use and is then cached, and both handlers are marked [Dispatched].
 */
#pragma warning disable
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;
using PostSharp.Patterns.Threading;

internal sealed class DebugTextPresenter : IStringHandler, ILogWriter2
{
    private readonly global::System.Func<global::DorveTo.Core.WPF.ViewModel.Viewport3DViewModel> viewModelFactory;

    private global::DorveTo.Core.WPF.ViewModel.Viewport3DViewModel viewModel;

    private string prefix;

    private string suffix;

    public DebugTextPresenter(global::System.Func<global::DorveTo.Core.WPF.ViewModel.Viewport3DViewModel> viewModelFactory)
    {
        // Both parts start empty, so the first update from either handler gives a text holding
        // only that part and the middle string.
        this.prefix = global::System.String.Empty;
        this.suffix = global::System.String.Empty;
        this.viewModelFactory = viewModelFactory;
    }

    private global::DorveTo.Core.WPF.ViewModel.Viewport3DViewModel GetViewModel()
    {
        // The factory runs only while the cached field is null, so if it returns null it is called
        // again on the next update.
        var a = this.viewModel;
        if (a == null)
        {
            this.viewModel = this.viewModelFactory();
            a = this.viewModel;
        }
        return a;
    }

    [Dispatched]
    void IStringHandler.Handle(string text)
    {
        this.prefix = text;
        this.UpdateDebugText();
    }

    [Dispatched]
    void ILogWriter2.Handle(string text)
    {
        this.suffix = text;
        this.UpdateDebugText();
    }

    private void UpdateDebugText()
    {
        this.GetViewModel().DebugText = this.prefix + StringResolver.ResolveString(-1973052241) + this.suffix;
    }
}
#pragma warning restore
