using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DorveTo.Core.WPF.View.View.CustomControl
{
    /// <summary>
    /// One entry of the profile legend: a swatch of the profile's colour beside its name. Its drop-
    /// down holds what the caller adds (the colour picker) and, where the profile can be removed, a
    /// button that runs RemoveCommand.
    /// </summary>
    public class ProfileLegendDropDownButton : Fluent.DropDownButton
    {
        private readonly Button _removeButton = new() { Content = "Remove", Margin = new Thickness(2) };
        private readonly Rectangle _swatch = new() { Width = 12, Height = 12, Margin = new Thickness(0, 0, 4, 0) };
        private readonly TextBlock _name = new();
        private ICommand _removeCommand;

        public ProfileLegendDropDownButton()
        {
            var header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(_swatch);
            header.Children.Add(_name);
            base.Header = header;
            _removeButton.Click += (_, _) =>
            {
                IsDropDownOpen = false;
                if (_removeCommand?.CanExecute(null) == true)
                    _removeCommand.Execute(null);
            };
            Items.Add(_removeButton);
        }

        /// <summary>The profile's name, shown beside the swatch.</summary>
        public new string Header
        {
            get => _name.Text;
            set => _name.Text = value;
        }

        public Color Color
        {
            get => (_swatch.Fill as SolidColorBrush)?.Color ?? Colors.Transparent;
            set => _swatch.Fill = new SolidColorBrush(value);
        }

        /// <summary>Shows the remove button only for profiles that may be removed.</summary>
        public bool AllowRemove
        {
            get => _removeButton.Visibility == Visibility.Visible;
            set => _removeButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        public ICommand RemoveCommand
        {
            get => _removeCommand;
            set => _removeCommand = value;
        }
    }
}
