namespace DorveTo.Core.WPF.View.View.CustomControl
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Documents;
    using DorveTo.Core.WPF.ViewModel.Highlight;

    public class HighlightTextBlock : TextBlock
    {
        private static readonly DependencyProperty TextWithHighlightingProperty =
            DependencyProperty.Register(nameof(TextWithHighlighting), typeof(IHighlightTextViewModel), typeof(HighlightTextBlock),
            new PropertyMetadata(null, TextWithHighlightingChanged));

        /// <summary>
        /// Red is the highlight brush when none is set.
        /// </summary>
        private static readonly DependencyProperty HighLightColorProperty = 
            DependencyProperty.Register(nameof(HighLightColor), typeof(Brush), typeof(HighlightTextBlock),
            new PropertyMetadata(Brushes.Red, HighLightColorChanged));
        /// <summary>
        /// A null new value leaves the previous inlines in place instead of clearing them.
        /// </summary>
        private static void TextWithHighlightingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var test = (IHighlightTextViewModel)e.NewValue;
            if (test == null)
                return;

            ((HighlightTextBlock)d).SetHighlightedTextContent(test);
        }

        /// <summary>
        /// Rebuilds the runs so that highlighted parts take on the new brush.
        /// </summary>
        private static void HighLightColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tb = (HighlightTextBlock)d;
            if (tb.TextWithHighlighting == null)
                return;

            tb.SetHighlightedTextContent(tb.TextWithHighlighting);
        }

        public IHighlightTextViewModel TextWithHighlighting
        {
            get => (IHighlightTextViewModel)GetValue(TextWithHighlightingProperty);
            set => SetValue(TextWithHighlightingProperty, value);
        }

        public Brush HighLightColor
        {
            get => (Brush)GetValue(HighLightColorProperty);
            set => SetValue(HighLightColorProperty, value);
        }
        /// <summary>
        /// Clears and rebuilds all runs on each call. Parts that are not highlighted copy the
        /// TextBlock's Background at build time, so later Background changes do not reach existing
        /// runs.
        /// </summary>
        private void SetHighlightedTextContent(IHighlightTextViewModel testItem)
        {
            Inlines.Clear();

            foreach (var textPart in testItem.Parts)
            {
                Inlines.Add(new Run(textPart.Text)
                {
                    Background = textPart.Highlight ? HighLightColor : Background
                });
            }
        }
    }
}
