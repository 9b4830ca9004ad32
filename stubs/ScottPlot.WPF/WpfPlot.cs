// Stand-in for the ScottPlot 4 WPF control (ScottPlot.WPF), which no registry serves at version 4:
// the members that DorveTo's profile view calls.
using System;
using System.Windows.Controls;

namespace ScottPlot
{
    /// <summary>The WPF plot control.</summary>
    public class WpfPlot : UserControl
    {
        /// <summary>Raised when the plot's axis limits change.</summary>
        public event EventHandler AxesChanged;

        protected void OnAxesChanged() => AxesChanged?.Invoke(this, EventArgs.Empty);
    }
}
