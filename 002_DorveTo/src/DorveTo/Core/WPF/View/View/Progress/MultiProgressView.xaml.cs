/*
 * Code-behind for the multi-progress view; it only loads the view's markup.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DorveTo.Core.WPF.View.View.Progress
{
    /// <summary>
    /// MultiProgressView.xaml の相互作用ロジック
    /// </summary>
    public partial class MultiProgressView
    {
        public MultiProgressView()
        {
            InitializeComponent();
        }
    }
}
