using System.Windows;
using System.Windows.Controls;
using DorveTo.Core.Resources.L10N.GUI;

namespace DorveTo.Core.WPF.View.Ribbon
{
    public class RibbonViewBase : UserControl, IRibbonViewHost
    {
        public RibbonViewBase()
        {
            // Static event: every instance adds a handler and none removes it, so the event keeps
            // each instance reachable.
            Fluent.ScreenTip.HelpPressed += ScreenTip_HelpPressed;

            // Exposes the localized header as an application resource so styles can refer to it by
            // key; each new instance writes it again.
            Application.Current.Resources["StylingMoreColors_MenuItemHeader"] = RibbonStrings.StylingMoreColors_MenuItemHeader;
        }

        /// <summary>
        /// Needed so that the tooltips don't open with a delay.
        /// Opening them immediately is so much better.
        /// 
        /// See http://stackoverflow.com/questions/9994845/tooltip-open-immediately-on-mouseover-wpf
        /// </summary>
        protected void SuppressToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // Marking ToolTipOpening handled cancels the default delayed opening.
            e.Handled = true;
        }


        private void ScreenTip_HelpPressed(object sender, Fluent.ScreenTipHelpEventArgs e)
        {
           
        }
    }
}
