using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DorveTo.Core.Common.Domain.SelectionInfo;
using DorveTo.Core.WPF.ViewModel.ViewModel;

namespace DorveTo.Vs.WPF.View.InfoBox
{
    /// <summary>
    /// InfoBoxView.xaml の相互作用ロジック
    /// </summary>
    public partial class InfoBoxView : UserControl
    {
        public InfoBoxView()
        {
            InitializeComponent();
        }

        private void SelectionTypeCount_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement targetHost = sender as FrameworkElement;

            // Clicks on elements whose DataContext is not a SelectionCountInfo are ignored, as are
            // clicks while the grid holds no ItemInfoDisplayViewModel.
            if (targetHost?.DataContext is SelectionCountInfo selectionCountInfo)
            {
                if (MainGrid.DataContext is ItemInfoDisplayViewModel infoDisplayViewModel)
                {
                    // Either Ctrl key counts, and its state is read when the click happens rather
                    // than when the press began.
                    bool keepAppend = (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));

                    // Keep the current selection while Ctrl is held, otherwise clear it.
                    infoDisplayViewModel.SelectItemType(selectionCountInfo.ItemType, keepAppend);
                }
            }
        }
    }
}
