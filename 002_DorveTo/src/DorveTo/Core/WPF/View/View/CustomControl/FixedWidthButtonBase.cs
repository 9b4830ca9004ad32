using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections.Generic;
using System;
using System.Globalization;

namespace DorveTo.Core.WPF.View.View.CustomControl
{
    public class FixedWidthButtonBase : UserControl
    {
        private static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(FixedWidthButtonBase), new PropertyMetadata(null));

        private static readonly DependencyProperty HeadersProperty =
           DependencyProperty.Register(nameof(Headers), typeof(IEnumerable<string>), typeof(FixedWidthButtonBase), new PropertyMetadata(null));

        private static readonly DependencyProperty HeaderProperty =
          DependencyProperty.Register(nameof(Header), typeof(string), typeof(FixedWidthButtonBase), new PropertyMetadata(null));

        public FixedWidthButtonBase()
        {
            Loaded += (sender, args) => InitializeFixedWidthButton();
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public IEnumerable<string> Headers
        {
            get => (IEnumerable<string>)GetValue(HeadersProperty);
            set => SetValue(HeadersProperty, value);
        }

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        #region implementation methods of button size calculation
        protected virtual int MinimumWidth => 64;

        protected virtual int GetButtonPxWidth(int headerPxWidth) => -1;

        protected virtual double GetHeaderPxWidth(string headerText) => -1;

        /// <summary>
        /// Measures with the control's own font and its visual DPI, so the result is in
        /// device-independent units at this control's scaling.
        /// </summary>
        protected double GetTextPxWidth(string text)
        {
            var dpi = DpiScaling.GetVisualDpi(this);
            var formattedText = new FormattedText(text,
                                                  CultureInfo.CurrentCulture,
                                                  FlowDirection.LeftToRight,
                                                  new Typeface(FontFamily, FontStyle, FontWeight, FontStretch),
                                                  FontSize,
                                                  Brushes.Black,
                                                  new NumberSubstitution(),
                                                  dpi);
            return formattedText.Width;
        }

        /// <summary>
        /// Runs on Loaded rather than in the constructor, because font properties and Headers from
        /// XAML or bindings are only settled by then. An explicit Width in XAML is left alone; only
        /// an unset (NaN) width is computed. Headers changed after loading do not resize the
        /// button.
        /// </summary>
        private void InitializeFixedWidthButton()
        {
            if (double.IsNaN(Width))
            {
                var headerWidth = this.GetMaxHeaderPxWidth(this.Headers);
                var buttonWidth = this.GetButtonPxWidth(headerWidth);
                // The base hooks return -1, so a subclass that overrides nothing still gets
                // MinimumWidth.
                Width = Math.Max(buttonWidth, MinimumWidth);
            }
        }

        /// <summary>
        /// An empty or null Headers gives 0, and the result is rounded up so a fractional text
        /// width never clips, for example 57.2 becomes 58.
        /// </summary>
        private int GetMaxHeaderPxWidth(IEnumerable<string> headerTexts)
        {
            double width = 0;
            if (headerTexts != null)
            {
                foreach (var headerText in headerTexts)
                {
                    var headerPixelWidth = this.GetHeaderPxWidth(headerText);
                    width = Math.Max(width, headerPixelWidth);
                }
            }

            return (int)Math.Ceiling(width);
        }



        #endregion
    }
}
