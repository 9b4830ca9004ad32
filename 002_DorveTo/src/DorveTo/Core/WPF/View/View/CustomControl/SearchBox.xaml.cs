/*
 * Turns typed text into a search on a bound searchable list view model and shows the matches in a
 * popup list. The popup opens whenever the text is non-empty. The Down key moves focus into the
 * first result. Enter or a left click on a result runs SelectCommand with that item, then clears
 * the text, closes the popup and drops keyboard focus. While the text box has keyboard focus, the
 * control captures the mouse so that a click outside it releases capture and clears focus.
 * ListViewModel must be set before the text first changes, and SelectCommand before any result is
 * chosen.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DorveTo.Core.WPF.ViewModel.Search;
using Binding=System.Windows.Data.Binding;
using UserControl=System.Windows.Controls.UserControl;

namespace DorveTo.Core.WPF.View.View.CustomControl
{
    /// <summary>
    /// 共通の検索ボックスです
    /// </summary>
    public partial class SearchBox : UserControl
    {
        #region コンストラクタ

        public SearchBox()
        {
            InitializeComponent();
        }

        #endregion

        #region フィールド

        /// <summary>検索結果を表示するかどうか</summary>
        public static readonly DependencyProperty OpenPopupOnFocusProperty =
            DependencyProperty.Register(nameof(OpenPopupOnFocus), typeof(bool), typeof(SearchBox),
                new FrameworkPropertyMetadata(false, OnOpenPopupOnFocusChanged)
                {
                    BindsTwoWayByDefault = false,
                });

        /// <summary>テキストが空の時にサジェスチョンに表示する文字列</summary>
        public static readonly DependencyProperty DefaultDisplayTextProperty =
            DependencyProperty.Register(nameof(DefaultDisplayText), typeof(string), typeof(SearchBox),
                new FrameworkPropertyMetadata(string.Empty, OnDefaultDisplayTextChanged)
                {
                    BindsTwoWayByDefault = false,
                });

        /// <summary>検索用リストビューモデル</summary>
        public static readonly DependencyProperty ListViewModelProperty =
            DependencyProperty.Register(nameof(ListViewModel), typeof(ISearchableListViewModel), typeof(SearchBox),
                new FrameworkPropertyMetadata
                {
                    BindsTwoWayByDefault = false,
                });

        /// <summary>サジェストリストから選択された際に発火されるコマンドバインド用</summary>
        public static readonly DependencyProperty SelectCommandProperty =
            DependencyProperty.Register(nameof(SelectCommand), typeof(ICommand), typeof(SearchBox),
                new UIPropertyMetadata(null));

        #endregion

        #region プロパティ

        /// <summary>
        /// When true, a left click on the text box opens the popup even with no text; it defaults
        /// to false.
        /// </summary>
        public bool OpenPopupOnFocus
        {
            get { return (bool)GetValue(OpenPopupOnFocusProperty); }
            set { SetValue(OpenPopupOnFocusProperty, value); }
        }

        private static void OnOpenPopupOnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public string DefaultDisplayText
        {
            get { return (string)GetValue(DefaultDisplayTextProperty); }
            set { SetValue(DefaultDisplayTextProperty, value); }
        }

        private static void OnDefaultDisplayTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Receives every change of the text box content as SearchText.
        /// </summary>
        public ISearchableListViewModel ListViewModel
        {
            get { return (ISearchableListViewModel)GetValue(ListViewModelProperty); }
            set { SetValue(ListViewModelProperty, value); }
        }

        /// <summary>
        /// Executed with the chosen result, from Enter in the list or a left click on an item.
        /// </summary>
        public ICommand SelectCommand
        {
            get { return (ICommand)GetValue(SelectCommandProperty); }
            set { SetValue(SelectCommandProperty, value); }
        }

        #endregion

        #region コントロールイベント

        private void SearchTextBox_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // With the default false and an empty box, a click leaves the popup closed; typing one
            // character makes the click open it.
            if (OpenPopupOnFocus || SearchTextBox.Text.Length > 0)
            {
                // The open is queued at Input priority instead of done at once, so it runs after
                // the current mouse event has been processed.
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new ThreadStart(() =>
                {
                    // なぜTextBox.SelectAll()を使わないのか？と思うかもですが、こうしないとどーーーーーーしても
                    // Popupがすぐに非表示になってしまうんです。ごめんなさい
                    Thread.Sleep(10);
                    SearchResultPopup.IsOpen = true;
                }));
            }
        }

        private void SearchTextBox_OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            ListViewModel.SearchText = SearchTextBox.Text;
            // Popup visibility follows the text, so deleting the last character closes it.
            SearchResultPopup.IsOpen = !string.IsNullOrEmpty(SearchTextBox.Text);
        }

        private void ClearTextButton_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Setting empty text also raises the text-changed handler, which passes the empty
            // search text on to the view model.
            SearchTextBox.Text = string.Empty;
            SearchResultPopup.IsOpen = false;
        }

        private void SearchTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Down acts only when the popup is open and has results; otherwise the text box
            // handles the key as usual.
            if (e.Key == Key.Down && SearchResultPopup.IsOpen && SearchResultListView.Items.Count > 0)
            {
                // The container can be null if it has not been generated yet, and then the key is
                // left unhandled.
                var item = SearchResultListView.ItemContainerGenerator.ContainerFromIndex(0) as System.Windows.Controls.ListViewItem;
                if (item != null)
                {
                    item.IsSelected = true;
                    item.Focus();
                    // Marking the key handled keeps the text box from also processing Down.
                    e.Handled = true;
                }
            }
        }

        private void SearchResultListView_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter is handled here, so arrow keys still move the selection within the list.
            if (e.Key == Key.Enter)
            {
                var item = sender as System.Windows.Controls.ListView;
                if (item != null)
                {
                    // Runs with the list's current SelectedItem, which is null when nothing is
                    // selected.
                    SelectCommand.Execute(item.SelectedItem);
                    SearchTextBox.Text = string.Empty;
                    SearchResultPopup.IsOpen = false;

                    Keyboard.ClearFocus();
                }
            }
        }

        private void SearchTextBox_OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var tb = sender as System.Windows.Controls.TextBox;
            if (tb != null)
            {
                // Capturing the mouse on the whole control lets the handler registered next detect
                // presses outside it.
                Mouse.Capture(this);
                // This handler is added on each focus gain and removes itself when it fires.
                Mouse.AddPreviewMouseDownOutsideCapturedElementHandler(this, OnMouseDownOutsideTextBox);
            }
        }

        private void OnMouseDownOutsideTextBox(object sender, MouseButtonEventArgs e)
        {
            // Removing the handler before releasing capture keeps registrations from piling up
            // across repeated focus gains.
            Mouse.RemovePreviewMouseDownOutsideCapturedElementHandler(this, OnMouseDownOutsideTextBox);
            ReleaseMouseCapture();

            Keyboard.ClearFocus();
        }

        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is the clicked list item, whose DataContext is the result object passed
            // to the command.
            var item = (System.Windows.FrameworkElement)sender;
            SelectCommand.Execute(item.DataContext);
            SearchTextBox.Text = string.Empty;
            SearchResultPopup.IsOpen = false;
            // Marked handled so the list does not go on to process the press after the popup has
            // closed.
            e.Handled = true;

            Keyboard.ClearFocus();
        }

        private void SearchResultListView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A change that only removes items has nothing to scroll to.
            if (e.AddedItems.Count < 1)
            {
                return;
            }

            // Keeps the newly selected result visible while moving through a long list by
            // keyboard.
            this.SearchResultListView.ScrollIntoView(e.AddedItems[0]);
        }

        #endregion
    }
}
