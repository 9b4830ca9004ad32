using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DorveTo.Core.WPF.ViewModel;

namespace DorveTo.Core.WPF.View.View.Backstage
{
    /// <summary>
    /// Interaction logic for BackstageTabList.xaml
    /// </summary>
    public partial class BackstageTabList : UserControl
    {
        public BackstageTabList()
        {
            InitializeComponent();
        }

        private static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable<TabMenuListItem>), typeof(BackstageTabList));


        public IEnumerable<TabMenuListItem> ItemsSource
        {
            get { return (IEnumerable<TabMenuListItem>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }



        private void HandleListItemSelected(object sender, RoutedEventArgs e)
        {
            // Cast to ListBoxItem, which covers the ListViewItem containers produced by the item
            // style.
            var menuItem = (ListBoxItem)e.Source;
            // Containers whose DataContext is not a TabMenuListItem are left unchanged.
            var tabMenuListItem = menuItem.DataContext as TabMenuListItem;
            if (tabMenuListItem != null)
            {
                // Items that cannot be selected are turned back to unselected, and the event is
                // marked handled so it stops routing.
                if (!tabMenuListItem.CanBeSelected)
                {
                    e.Handled = true;
                    tabMenuListItem.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Only if an item is clicked, the content should be shown.
        /// 
        /// Use ItemContainerStyle because we want to do this for each item
        /// </summary>
        /// <summary>
        /// A click on an entry runs its command, if it has one that can run.
        /// </summary>
        private void HandleMouseLeftButtonUpOnListItem(object sender, MouseButtonEventArgs e)
        {
            var tabMenuListItem = ((FrameworkElement)sender).DataContext as TabMenuListItem;
            if (tabMenuListItem?.Command?.CanExecute(null) == true)
                tabMenuListItem.Command.Execute(null);
        }

        private void HandleKeyUpOnListItem(object sender, KeyEventArgs e)
        {

        }
    }
}
