/*
 * Code-behind for two XAML user controls, whose constructors only load their markup through
 * InitializeComponent; the warning view also handles hyperlink requests by starting an external
 * process.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Navigation;
using System.Diagnostics;

namespace DorveTo.Core.WPF.View.View.Activation
{
    /// <summary>
    /// Interaction logic for ActivationView.xaml
    /// </summary>
    public partial class ActivationView : UserControl
    {
        public ActivationView()
        {
            this.InitializeComponent();
        }
    }



    /// <summary>
    /// Interaction logic for NoInternetConnectionWarningView.xaml
    /// </summary>
    public partial class NoInternetConnectionWarningView : UserControl
    {
        public NoInternetConnectionWarningView()
        {
            this.InitializeComponent();
        }


        #region Help content links

        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The file name and its arguments both come from StringResolver lookups by number, not
            // from the hyperlink's own target.
            Process.Start(StringResolver.ResolveString(-1973052236), StringResolver.ResolveString(-1973137889));
            // Marking the event handled stops the hyperlink from also navigating on its own.
            e.Handled = true;
        }

        #endregion
    }
}
