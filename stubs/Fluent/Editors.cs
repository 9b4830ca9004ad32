// Stand-in for the Fluent.Ribbon library, which no registry serves: the editors that DorveTo's
// views and code name (TextBox, CheckBox, ComboBox, Spinner), as plain WPF controls with a header
// (TextBox, ComboBox and Spinner show it left of the editor: Themes/Generic.xaml; CheckBox as its label).
// The Spinner reads back the number in text written in its Format, the unit and other literal text left out.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;

namespace Fluent
{
    /// <summary>A text box with a header.</summary>
    public class TextBox : System.Windows.Controls.TextBox
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(TextBox));

        static TextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBox), new FrameworkPropertyMetadata(typeof(TextBox)));
        }

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
    }

    /// <summary>A check box with a header.</summary>
    public class CheckBox : System.Windows.Controls.CheckBox
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(CheckBox),
                new PropertyMetadata(null, (d, e) =>
                {
                    // A ribbon check box shows its Header as its label.
                    var checkBox = (CheckBox)d;
                    if (checkBox.Content == null || Equals(checkBox.Content, e.OldValue)) checkBox.Content = e.NewValue;
                }));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
    }

    /// <summary>A combo box with a header.</summary>
    public class ComboBox : System.Windows.Controls.ComboBox
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(ComboBox));

        static ComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboBox), new FrameworkPropertyMetadata(typeof(ComboBox)));
        }

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
    }

    /// <summary>
    /// A number box: Value is shown with Format and read back from the text when the box loses
    /// focus or Enter is pressed, held between Minimum and Maximum. What is read back is the first
    /// number in the text (digits, sign and the culture's decimal separator), so a unit that Format
    /// writes ("15.00 m") is left out; text with no number leaves Value as it was. InputWidth is the
    /// box's width, the header beside it left out.
    /// </summary>
    public class Spinner : System.Windows.Controls.TextBox
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(Spinner));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double), typeof(Spinner),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, _) => ((Spinner)d).ShowValue(), (d, v) => ((Spinner)d).Clamp((double)v)));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(Spinner),
                new PropertyMetadata(double.MinValue, (d, _) => d.CoerceValue(ValueProperty)));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(Spinner),
                new PropertyMetadata(double.MaxValue, (d, _) => d.CoerceValue(ValueProperty)));

        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register(nameof(Format), typeof(string), typeof(Spinner),
                new PropertyMetadata("F1", (d, _) => ((Spinner)d).ShowValue()));

        public static readonly DependencyProperty InputWidthProperty =
            DependencyProperty.Register(nameof(InputWidth), typeof(double), typeof(Spinner),
                new PropertyMetadata(double.NaN));

        static Spinner()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Spinner), new FrameworkPropertyMetadata(typeof(Spinner)));
        }

        public Spinner()
        {
            ShowValue();
            LostKeyboardFocus += (_, _) => ReadValue();
            KeyDown += (_, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Enter) ReadValue();
            };
        }

        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public double InputWidth { get => (double)GetValue(InputWidthProperty); set => SetValue(InputWidthProperty, value); }

        private object Clamp(double value) => Math.Max(Minimum, Math.Min(Maximum, value));

        private void ShowValue() => Text = Value.ToString(Format, CultureInfo.CurrentCulture);

        private void ReadValue()
        {
            var separator = Regex.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            var number = Regex.Match(Text ?? string.Empty, $@"[-+]?(\d+({separator}\d*)?|{separator}\d+)");
            if (number.Success && double.TryParse(number.Value, NumberStyles.Float, CultureInfo.CurrentCulture, out var value))
                Value = value;
            ShowValue();
        }
    }
}
