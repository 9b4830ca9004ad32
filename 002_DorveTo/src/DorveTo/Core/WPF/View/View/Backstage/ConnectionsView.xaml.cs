/*
 * Code-behind for the connections view; besides building the markup-defined element tree in the
 * constructor, it only exposes a dependency property holding a sequence of ProjectsListItem values
 * that callers can set or bind.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DorveTo.Core.WPF.ViewModel;

namespace DorveTo.Core.WPF.View.View.Backstage
{
    /// <summary>
    /// Interaction logic for ConnectionsView.xaml
    /// </summary>
    public partial class ConnectionsView
    {
        public ConnectionsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered without metadata, so the default value is null and no callback runs when the
        /// value changes.
        /// </summary>
        private static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
                nameof(ItemsSource),
                typeof(IEnumerable<ProjectsListItem>),
                typeof(ConnectionsView));

        public IEnumerable<ProjectsListItem> ItemsSource
        {
            get => (IEnumerable<ProjectsListItem>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
    }
}
