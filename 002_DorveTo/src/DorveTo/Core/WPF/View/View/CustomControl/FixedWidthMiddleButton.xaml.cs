using System.Windows;
using System.Windows.Controls;

namespace DorveTo.Core.WPF.View.View.CustomControl
{
    /// <summary>
    /// Interaction logic for FixedWidthMiddleButton.xaml
    /// </summary>
    public partial class FixedWidthMiddleButton : FixedWidthButtonBase
    {
        private static readonly DependencyProperty IconProperty = 
            DependencyProperty.Register(nameof(Icon), typeof(object), typeof(FixedWidthButtonBase),
            new FrameworkPropertyMetadata(propertyChangedCallback: null, coerceValueCallback: null));

        public FixedWidthMiddleButton()
        {
            InitializeComponent();
        }

        public object Icon
        {
            get => GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        protected override int MinimumWidth => 64;

        /// <summary>
        /// Adds 32 for the icon plus 4 of spacing to the single-line caption width.
        /// </summary>
        protected override int GetButtonPxWidth(int headerPxWidth) => headerPxWidth + 32 + 4;

        /// <summary>
        /// A middle button's caption is measured on one line, unsplit.
        /// </summary>
        protected override double GetHeaderPxWidth(string headerText) => GetTextPxWidth(headerText);
    }
}
