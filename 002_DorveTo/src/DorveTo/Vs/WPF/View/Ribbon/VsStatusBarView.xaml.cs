/*
 * Status bar view whose handler marks context menu openings handled, so those menus never appear.
 */
using System.Windows.Controls;

namespace DorveTo.Vs.WPF.View.Ribbon;

public partial class VsStatusBarView
{
    public VsStatusBarView() =>
        InitializeComponent();

    // Source: https://stackoverflow.com/a/3721157
    private void FrameworkElement_OnContextMenuOpening(object sender,
        ContextMenuEventArgs e) => e.Handled = true;
}
