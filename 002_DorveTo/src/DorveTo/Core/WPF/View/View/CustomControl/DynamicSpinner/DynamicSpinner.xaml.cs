namespace DorveTo.Core.WPF.View.View.CustomControl.DynamicSpinner
{
    using System.Windows;
    using System.Windows.Controls;
    using Fluent;

    /// <summary>
    /// Interaction logic for DynamicSpinner.xaml
    /// </summary>
    public partial class DynamicSpinner : UserControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(string), typeof(DynamicSpinner),
            new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Binds two-way by default, so a plain binding on Value writes spinner edits back to the
        /// source without stating Mode.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double), typeof(DynamicSpinner),
            new FrameworkPropertyMetadata(0.0, OnValueChanged)
            {
                BindsTwoWayByDefault = true,
            });

        /// <summary>
        /// The default width of 0.0 leaves the input width to whatever the XAML does with a zero
        /// value.
        /// </summary>
        public static readonly DependencyProperty InputWidthProperty =
            DependencyProperty.Register(nameof(InputWidth), typeof(double), typeof(DynamicSpinner), new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(DynamicSpinner), new UIPropertyMetadata(0.0));

        /// <summary>
        /// The default upper bound is double.MaxValue, so the range is effectively open above
        /// unless a caller sets Maximum.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(DynamicSpinner), new UIPropertyMetadata(double.MaxValue));

        /// <summary>
        /// The default format string "C" is the standard currency format for the current culture.
        /// </summary>
        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register(nameof(Format), typeof(string), typeof(DynamicSpinner), new UIPropertyMetadata("C"));

        /// <summary>
        /// The inner spinner gets this control as its DataContext so its XAML can bind to Header,
        /// Value, Minimum, Maximum and Format here, while the UserControl's own DataContext stays
        /// inherited from the parent.
        /// </summary>
        public DynamicSpinner()
        {
            this.InitializeComponent();
            this.MainSpinner.DataContext = this;
        }

        public string Header
        {
            get { return (string)this.GetValue(HeaderProperty); }
            set { this.SetValue(HeaderProperty, value); }
        }

        public double Value
        {
            get
            {
                return (double)this.GetValue(ValueProperty);
            }

            set
            {
                this.SetValue(ValueProperty, value);
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var val = ((DynamicSpinner)d).Value;
        }

        public double InputWidth
        {
            get { return (double)this.GetValue(InputWidthProperty); }
            set { this.SetValue(InputWidthProperty, value); }
        }

        public double Minimum
        {
            get { return (double)this.GetValue(MinimumProperty); }
            set { this.SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)this.GetValue(MaximumProperty); }
            set { this.SetValue(MaximumProperty, value); }
        }

        public string Format
        {
            get { return (string)this.GetValue(FormatProperty); }
            set { this.SetValue(FormatProperty, value); }
        }
    }
}
