using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DorveTo.Core.Common.Toolkit;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.WPF.ViewModel;
using DorveTo.Core.WPF.ViewModel.CoordinateSystem;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;

namespace DorveTo.Core.WPF.View.View.ProjectCoordinateSystem
{
    /// <summary>
    /// Interaction logic for ProjectCoordinateSystemView.xaml
    /// </summary>
    public partial class ProjectCoordinateSystemView : UserControl
    {
        public ProjectCoordinateSystemView()
        {
            InitializeComponent();

            // After a selection the popup is held open; this one-shot subscription lets it close
            // again two seconds later. It disposes itself on the first tick so the interval never
            // fires twice, and marshals to the UI thread because the interval ticks on a timer
            // thread.
            _popupDoesNotStayOpenTimerObservableSubscription = new ObservableSubscription<long>(Observable.Interval(TimeSpan.FromSeconds(2)),
                (elapsed) =>
                {
                    _popupDoesNotStayOpenTimerObservableSubscription.Dispose();
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => { ProjectCsPopup.StaysOpen = false; }));
                });

            // This clause forces the picker to close when the user presses the Esc key.
            PreviewKeyDown += (sender, args) =>
            {
                if (args.Key == Key.Escape)
                {
                    ProjectCsPopup.IsOpen = false;
                }
            };
        }

        #region Private fields

        private readonly IObservableSubscription _popupDoesNotStayOpenTimerObservableSubscription;

        #endregion


        #region Public Dependency Property CsWktDescriptionProperty

        private static readonly DependencyProperty SelectedCsWktDescriptionProperty =
            DependencyProperty.Register(nameof(SelectedCsWktDescription), typeof(string), typeof(ProjectCoordinateSystemView));

        #endregion

        #region Public properties

        private ProjectCoordinateSystemViewModel viewModel
        {
            get { return DataContext as ProjectCoordinateSystemViewModel; }
        }

        public string SelectedCsWktDescription
        {
            get { return (string)GetValue(SelectedCsWktDescriptionProperty); }
            set
            {
                SetValue(SelectedCsWktDescriptionProperty, value);
            }
        }

        #endregion

        #region Methods

        private void ApplySelection(HorizontalCoordinateSystemListItem selectedItem)
        {
            // Copies the chosen description into the search box; the view model is read from
            // DataContext, so this needs it set.
            viewModel.SearchText = selectedItem.Description.Text;

            // Prevent the popup from closing while we pause.
            ProjectCsPopup.StaysOpen = true;

            // Dispose before re-subscribing so a second selection within two seconds restarts the
            // countdown instead of running two timers.
            _popupDoesNotStayOpenTimerObservableSubscription?.Dispose();
            _popupDoesNotStayOpenTimerObservableSubscription?.Subscribe();

            // Set the focus to the Apply button, so that when the style changes, the user can select enter to accept CS.
            BtnProjectCsApply.Focus();
        }

        #endregion

        #region Event Handlers

        private void ProjectAssignableCoordinateSystems_OnLoaded(object sender, RoutedEventArgs e)
        {
            // When the popup is opened, this event is triggered and the search bar gets the keyboard focus.
            TxbxCsWktSearchBox.Focus();
        }

        private void ProjectAssignableCoordinateSystems_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Deselection raises this with no added items; there is nothing to scroll to then.
            if (e.AddedItems.Count < 1)
            {
                return;
            }

            ProjectAssignableCoordinateSystems.ScrollIntoView(e.AddedItems[0]);
        }

        private void TxbxCsWktSearchBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                if (ProjectAssignableCoordinateSystems.SelectedItem != null)
                    ApplySelection((HorizontalCoordinateSystemListItem)ProjectAssignableCoordinateSystems.SelectedItem);
            }
        }

        private void TxbxCsWktSearchBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Nothing to move through when the list is empty, which also keeps Wrap away from a
            // zero count.
            if (ProjectAssignableCoordinateSystems.Items.Count < 1)
            {
                return;
            }

            if (e.Key == Key.Down)
            {
                // Wrap keeps the index within the item count, so Down on the last item goes to the
                // first; from no selection (-1) it lands on 0.
                ProjectAssignableCoordinateSystems.SelectedIndex = IndexWrap.Wrap(ProjectAssignableCoordinateSystems.SelectedIndex + 1, ProjectAssignableCoordinateSystems.Items.Count);
            }

            if (e.Key == Key.Up)
            {
                // With nothing selected, Up picks the first item rather than wrapping from -1.
                if (ProjectAssignableCoordinateSystems.SelectedIndex < 0)
                {
                    ProjectAssignableCoordinateSystems.SelectedIndex = 0;
                    return;
                }

                ProjectAssignableCoordinateSystems.SelectedIndex = IndexWrap.Wrap(ProjectAssignableCoordinateSystems.SelectedIndex - 1, ProjectAssignableCoordinateSystems.Items.Count);
            }
        }

        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var item = (HorizontalCoordinateSystemListItem)((FrameworkElement)sender).DataContext;
            ApplySelection(item);
            // Marks the click handled so the list's own selection handling does not run after the
            // item is applied.
            e.Handled = true;
        }

        #endregion
    }
}
