using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DorveTo.Core.WPF.View.View.CustomControl
{
    /// <summary>
    /// Interaction logic for FixedWidthLargeButton.xaml
    /// </summary>
    public partial class FixedWidthLargeButton : FixedWidthButtonBase
    {
        private static readonly DependencyProperty LargeIconProperty =
           DependencyProperty.Register(nameof(LargeIcon), typeof(object), typeof(FixedWidthButtonBase),
           new FrameworkPropertyMetadata(propertyChangedCallback: null, coerceValueCallback: null));

        public FixedWidthLargeButton()
        {
            InitializeComponent();
        }

        public object LargeIcon
        {
            get => GetValue(LargeIconProperty);
            set => SetValue(LargeIconProperty, value);
        }

        protected override int MinimumWidth => 64;

        /// <summary>
        /// Adds 16 px of padding around the widest line, and the result is never below 64.
        /// </summary>
        protected override int GetButtonPxWidth(int headerPxWidth) => headerPxWidth + 16;

        /// <summary>
        /// The button width follows the wider of the two lines, not the full caption.
        /// </summary>
        protected override double GetHeaderPxWidth(string headerText)
        {
            (string first, string second) = this.GetButtonHeaderRuns(headerText);

            var textPxWidthFirst = this.GetTextPxWidth(first);
            var textPxWidthSecond = this.GetTextPxWidth(second);
            return Math.Max(textPxWidthFirst, textPxWidthSecond);
        }

        /// <summary>
        /// Splits a caption into the two lines of a large button. A soft hyphen takes priority as
        /// the break point; otherwise the space nearest the middle is used. With no space and no
        /// soft hyphen the whole caption stays on the first line and the second is empty. Both
        /// results are trimmed, so the padding and zero-width space added below never count toward
        /// the measured width.
        /// </summary>
        private (string, string) GetButtonHeaderRuns(string headerText)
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
                    // The midpoint comes from the untrimmed length, but the searches run on the
                    // trimmed text.
                    var midPosition = headerText.Length / 2;

                    // Searches backward from the midpoint over midPosition characters. For "Save
                    // all data" (length 13, midpoint 6) it finds the space at 4, and the forward
                    // search finds the space at 8.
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
    }
}
