namespace DorveTo.Core.WPF.View.View.CustomControl
{
    using System.Windows.Controls;
    using System.Windows.Data;

    public class RibbonGroupBox : Fluent.RibbonGroupBox
    {
        public RibbonGroupBox()
        {
            // A source-less binding to IsEnabled reads it from the DataContext, letting the view
            // model enable or disable the whole group.
            var isEnabledBinding = new Binding(nameof(IsEnabled));

            this.SetBinding(IsEnabledProperty, isEnabledBinding);
        }
    }
}
