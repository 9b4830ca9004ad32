/*
 * Code-behind for the embedded progress bar view; it only loads the view's markup.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DorveTo.Core.WPF.View.View.Progress
{
    /// <summary>
    /// ProgressBarEmbeddedView.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgressBarEmbeddedView
    {
        public ProgressBarEmbeddedView()
        {
            InitializeComponent();
        }
    }
}
