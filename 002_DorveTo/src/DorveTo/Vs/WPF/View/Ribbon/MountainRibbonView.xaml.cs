/*
 * Code-behind for a ribbon view built on RibbonViewBase, whose content is defined in the paired
 * XAML markup.
 */
using System.Windows.Controls;

using DorveTo.Core.WPF.View.Ribbon;
using DorveTo.Core.WPF.View.View.CollapsibleRibbonTab;

using Fluent;

namespace DorveTo.Vs.WPF.View.Ribbon
{
    /// <summary>
    /// Interaction logic for MountainRibbonView.xaml
    /// </summary>
    public partial class MountainRibbonView : RibbonViewBase
    {
        public MountainRibbonView()
        {
            // Builds this view's element tree from the XAML.
            InitializeComponent();
        }
    }
}
