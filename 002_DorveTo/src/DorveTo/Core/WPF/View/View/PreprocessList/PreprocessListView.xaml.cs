/*
 * Code-behind for the preprocess list view; it only loads the view's markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorveTo.Core.WPF.View.View.PreprocessList
{
    /// <summary>
    /// PreprocessListView.xaml の相互作用ロジック
    /// </summary>
    public partial class PreprocessListView
    {
        public PreprocessListView()
        {
            InitializeComponent();
        }
    }
}
