/*
 * A window that places a given UserControl in its content presenter. Its title is either fixed or
 * updated from an observable of strings.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DorveTo.Core.WPF.View.View.Popup
{
    /// <summary>
    /// PopupWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class PopupWindow
    {
        public PopupWindow(UserControl contentUserControl, string title)
        {
            InitializeComponent();
            Title = title;

            CustomContentPresenter.Content = contentUserControl;
        }

        public PopupWindow(UserControl contentUserControl, IObservable<string> titleObservable)
        {
            InitializeComponent();

            CustomContentPresenter.Content = contentUserControl;
            // Each string the observable pushes replaces the window title.
            titleObservable.Subscribe(title => { Title = title; });
        }
    }
}
