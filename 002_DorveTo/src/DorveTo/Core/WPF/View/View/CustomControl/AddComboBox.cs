/*
 * A ComboBox that, whenever a non-null value gets selected, passes that value to a bindable
 * command. It also carries a string Header property and takes its default style from its own type
 * rather than from ComboBox.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorveTo.Core.WPF.View.View.CustomControl
{
    public class AddComboBox : ComboBox
    {
        /// <summary>
        /// Without this override, the control would render with the inherited ComboBox template
        /// instead of a style keyed to AddComboBox.
        /// </summary>
        static AddComboBox()
        {
            // for custom controls this is the style lookup key
            // we must supply a default value for the style key property
            var defaultStyleKeyProperty = typeof(AddComboBox);
            DefaultStyleKeyProperty.OverrideMetadata(defaultStyleKeyProperty,
                new FrameworkPropertyMetadata(defaultStyleKeyProperty));
        }

        /// <summary>
        /// The Header defaults to an empty string and binds one-way unless stated otherwise.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register
            (
                "Header",
                typeof(string),
                typeof(AddComboBox),
                new FrameworkPropertyMetadata(string.Empty, OnHeaderChanged)
                {
                    BindsTwoWayByDefault = false
                }
            );
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        private static void OnHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public static readonly DependencyProperty AddCommandProperty = DependencyProperty.Register
        (
            "AddCommand"
            ,typeof(ICommand)
            ,typeof(AddComboBox)
            ,new UIPropertyMetadata(null)
        );

        public ICommand AddCommand
        {
            get { return (ICommand)GetValue(AddCommandProperty); }
            set { SetValue(AddCommandProperty, value); }
        }

        /// <summary>
        /// The base call runs first, so SelectionChanged handlers see the change before the
        /// command. Selecting an item whose SelectedValue is 5 calls AddCommand.Execute(5).
        /// Clearing the selection leaves SelectedValue null, so nothing runs.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (AddCommand != null)
            {
                if (SelectedValue != null)
                {
                    AddCommand.Execute(this.SelectedValue);
                }
            }
        }
        /// <summary>
        /// Reports every entry of Items as a logical child, read lazily at enumeration time.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                foreach (var item in Items)
                    yield return item;
            }
        }
    }
}
