/*
 * Shows a two-dimensional array of strings as a grid of text in a popup. Assigning TooltipTexts
 * runs the change callback, which rebuilds TextGrid with one auto-sized row for each index of the
 * first dimension and one auto-sized column for each index of the second, then places each cell's
 * text at its row and column.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
# pragma warning disable VSTHRD001
# pragma warning disable VSTHRD010

namespace DorveTo.Core.WPF.View.View.ViewportTooltip
{
    /// <summary>
    /// ViewportTooltip.xaml 的互動邏輯
    /// </summary>
    public partial class ViewportTooltip : System.Windows.Controls.Primitives.Popup
    {
        public ViewportTooltip()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The metadata gives a null default and hooks OnTooltipTextsChanged. Assigning an array
        /// that is not equal to the current one, by reference for arrays, rebuilds the grid;
        /// assigning the same array again does not.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(StringResolver.ResolveString(-1973144054), typeof(string[,]), typeof(ViewportTooltip),
            new FrameworkPropertyMetadata(null, OnTooltipTextsChanged));

        public string[,] TooltipTexts
        {
            get
            {
                return (string[,])GetValue(ValueProperty);
            }

            set
            {
                SetValue(ValueProperty, value);
            }
        }

        private static void OnTooltipTextsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so the popup is recovered from d and the new array is read
            // back through the property rather than from e.
            ViewportTooltip cc = d as DorveTo.Core.WPF.View.View.ViewportTooltip.ViewportTooltip;
            string[,] tooltipTexts = cc.TooltipTexts;

            // The children and the row and column definitions from earlier values are cleared,
            // so each new array starts from an empty grid. A null array throws when
            // GetLength is called.
            cc.TextGrid.Children.Clear();
            cc.TextGrid.RowDefinitions.Clear();
            cc.TextGrid.ColumnDefinitions.Clear();

            // Rows come from dimension 0 and columns from dimension 1, so a 2x3 array yields 2
            // rows and 3 columns, all sized to their content.
            for (int i = 0; i < tooltipTexts.GetLength(0); i++)
            {
                cc.TextGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            for (int i = 0; i < tooltipTexts.GetLength(1); i++)
            {
                cc.TextGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }

            for (int r = 0; r < tooltipTexts.GetLength(0); r++)
            {
                for (int c = 0; c < tooltipTexts.GetLength(1); c++)
                {
                    TextBlock textBlock = new TextBlock() { Text = tooltipTexts[r, c] };
                    // Every column after the first gets an 8-unit left gap, so with 3 columns the
                    // cells in columns 1 and 2 are spaced from their left neighbours.
                    if (c != 0) textBlock.Margin = new Thickness(8, 0, 0, 0);
                    // The helper takes the column before the row, the reverse of the r, c indexing
                    // used on the array.
                    GridLayoutHelper.AddChild(cc.TextGrid, textBlock, c, r);
                }
            }
        }
    }
}
