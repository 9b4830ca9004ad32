/*
 * Code-behind for a separator control whose appearance comes from its XAML; the constructor only
 * loads that markup.
 */
using Fluent;

namespace DorveTo.Core.WPF.View.View.CustomControl
{
    /// <summary>
    /// ShortSeparator.xaml の相互作用ロジック
    /// </summary>
    public partial class ShortSeparator
    {
        public ShortSeparator()
        {
            InitializeComponent();
        }
    }
}
