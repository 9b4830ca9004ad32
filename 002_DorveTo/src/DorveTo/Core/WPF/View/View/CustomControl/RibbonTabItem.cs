namespace DorveTo.Core.WPF.View.View.CustomControl
{
    using System.Windows.Controls;

    public class RibbonTabItem : Fluent.RibbonTabItem
    {
        public RibbonTabItem()
        {
            // Marking the event handled suppresses every tooltip on the tab header.
            this.ToolTipOpening += (sender, args) => args.Handled = true;
        }
    }
}
