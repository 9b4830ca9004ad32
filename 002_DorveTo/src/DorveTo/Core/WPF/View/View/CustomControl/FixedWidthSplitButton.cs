using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Fluent;

namespace DorveTo.Core.WPF.View.View.CustomControl
{
    /// <summary>
    /// Resizes whenever Headers changes, unlike FixedWidthButtonBase, which sizes once on Loaded.
    /// The width starts at 64 until headers arrive.
    /// </summary>
    public class FixedWidthSplitButton : SplitButton
    {
        private static readonly int MinimumHeaderWidth = 32;
        /// <summary>
        /// The field is named ValueProperty but is registered under the name Headers, so XAML and
        /// bindings use Headers.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Headers), typeof(IEnumerable<string>), typeof(FixedWidthSplitButton),
            new FrameworkPropertyMetadata(null, OnValueChanged)
            {
                BindsTwoWayByDefault = true,
            });
        public FixedWidthSplitButton()
        {
            this.Width = 64;
        }

        public void HandleNewPossibleHeaders(IEnumerable<string> possibleHeaders)
        {
            // Setting Headers overwrites any width the caller set, including the constructor's 64.
            Width = GetMaxHeaderPxWidth(possibleHeaders);
        }

        public IEnumerable<string> Headers
        {
            get { return (IEnumerable<string>)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (FixedWidthSplitButton)d;
            button.HandleNewPossibleHeaders(button.Headers);
        }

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

            // The header width is held to at least 32, then 8 is added, so null or empty headers
            // give a width of 40. For a widest line of 57.2 the result is 58 + 8 = 66.
            return Math.Max((int)Math.Ceiling(width), MinimumHeaderWidth) + 8;
        }



        #region implementation methods of button size calculation
        private double GetTextPxWidth(string text)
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

        private double GetHeaderPxWidth(string headerText)
        {
            (string first, string second) = GetButtonHeaderRuns(headerText);

            var textPxWidthFirst = this.GetTextPxWidth(first);
            var textPxWidthSecond = this.GetTextPxWidth(second);
            return Math.Max(textPxWidthFirst, textPxWidthSecond);
        }

        private static int GetButtonPxWidth(int headerPxWidth) => headerPxWidth + 16;

        /// <summary>
        /// Uses the same two-line split rules as FixedWidthLargeButton, so both kinds of button
        /// measure captions alike.
        /// </summary>
        private static (string, string) GetButtonHeaderRuns(string headerText)
        {
            string first = string.Empty;
            string second = string.Empty;

            if (headerText != null)
            {
                first = headerText;
                second = string.Empty;

                var text = headerText.Trim();

                var shyIndex = text.IndexOf('\u00AD');
                if (shyIndex >= 0)
                {
                    first = text.Substring(0, shyIndex) + " ";
                    second = text.Substring(shyIndex) + " " + '\u200B';
                }
                else
                {
                    var midPosition = headerText.Length / 2;

                    var whitespaceLeftIndex = text.LastIndexOf(" ", midPosition, midPosition, StringComparison.Ordinal);
                    var whitespaceRightIndex = text.IndexOf(" ", midPosition, StringComparison.CurrentCulture);


                    if (!(whitespaceLeftIndex == -1 && whitespaceRightIndex == -1))
                    {
                        if (whitespaceLeftIndex == -1)
                        {
                            first = text.Substring(0, whitespaceRightIndex);
                            second = text.Substring(whitespaceRightIndex) + " " + '\u200B';
                        }
                        else if (whitespaceRightIndex == -1)
                        {
                            first = text.Substring(0, whitespaceLeftIndex);
                            second = text.Substring(whitespaceLeftIndex) + " " + '\u200B';
                        }
                        else if (Math.Abs(midPosition - whitespaceLeftIndex) < Math.Abs(midPosition - whitespaceRightIndex))
                        {
                            first = text.Substring(0, whitespaceLeftIndex);
                            second = text.Substring(whitespaceLeftIndex) + " " + '\u200B';
                        }
                        else
                        {
                            first = text.Substring(0, whitespaceRightIndex);
                            second = text.Substring(whitespaceRightIndex) + " " + '\u200B';
                        }
                    }
                }
            }
            return (first.Trim(), second.Trim());
        }
        #endregion
    }
}
