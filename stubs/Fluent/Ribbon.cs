// Stand-in for the Fluent.Ribbon library, which no registry serves: the ribbon's tab, group, drop-down,
// split button, colour gallery and screen tip that DorveTo's views and code name, as plain WPF
// controls (their looks are in Themes/Generic.xaml).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Fluent
{
    /// <summary>A ribbon tab: its groups stand side by side as the tab's content.</summary>
    [ContentProperty(nameof(Groups))]
    public class RibbonTabItem : TabItem
    {
        private readonly StackPanel _groupsPanel = new() { Orientation = Orientation.Horizontal };

        public RibbonTabItem()
        {
            Groups.CollectionChanged += (_, _) =>
            {
                _groupsPanel.Children.Clear();
                foreach (var group in Groups)
                    _groupsPanel.Children.Add(group);
            };
            Content = _groupsPanel;
        }

        public ObservableCollection<RibbonGroupBox> Groups { get; } = new();
    }

    /// <summary>A ribbon group: its items in a row, its header beneath.</summary>
    public class RibbonGroupBox : HeaderedItemsControl
    {
        static RibbonGroupBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonGroupBox),
                new FrameworkPropertyMetadata(typeof(RibbonGroupBox)));
        }
    }

    /// <summary>A button with a header that opens its items in a drop-down.</summary>
    public class DropDownButton : HeaderedItemsControl
    {
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register(nameof(IsDropDownOpen), typeof(bool), typeof(DropDownButton),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register(nameof(Size), typeof(object), typeof(DropDownButton));

        static DropDownButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton),
                new FrameworkPropertyMetadata(typeof(DropDownButton)));
        }

        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }

        public object Size
        {
            get => GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }
    }

    /// <summary>
    /// A drop-down button whose main part is a button of its own: clicking it raises Click and runs
    /// Command; the arrow beside it opens the items.
    /// </summary>
    public class SplitButton : DropDownButton, ICommandSource
    {
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent(nameof(Click), RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(SplitButton));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(SplitButton));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(SplitButton));

        static SplitButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButton),
                new FrameworkPropertyMetadata(typeof(SplitButton)));
        }

        public event RoutedEventHandler Click
        {
            add => AddHandler(ClickEvent, value);
            remove => RemoveHandler(ClickEvent, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public IInputElement CommandTarget => this;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_Button") is System.Windows.Controls.Button button)
                button.Click += (_, e) =>
                {
                    e.Handled = true;
                    RaiseEvent(new RoutedEventArgs(ClickEvent, this));
                    if (Command?.CanExecute(CommandParameter) == true)
                        Command.Execute(CommandParameter);
                };
        }
    }

    /// <summary>
    /// A colour picker: a swatch for each theme colour (or, in the other modes, each standard
    /// colour), and the automatic and no-colour buttons where visible. A click sets SelectedColor
    /// (automatic: null, no colour: transparent) and raises SelectedColorChanged.
    /// </summary>
    public class ColorGallery : ContentControl
    {
        public static readonly RoutedEvent SelectedColorChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(SelectedColorChanged), RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(ColorGallery));

        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register(nameof(SelectedColor), typeof(Color?), typeof(ColorGallery),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, _) => ((ColorGallery)d).RaiseEvent(new RoutedEventArgs(SelectedColorChangedEvent, d))));

        private static readonly Color[] StandardColors =
        {
            Colors.DarkRed, Colors.Red, Colors.Orange, Colors.Yellow, Colors.LightGreen,
            Colors.Green, Colors.LightBlue, Colors.Blue, Colors.DarkBlue, Colors.Purple
        };

        private IEnumerable<Color> _themeColorsSource;
        private Enum _mode;
        private bool _isAutomaticColorButtonVisible = true;
        private bool _isNoColorButtonVisible = true;

        public ColorGallery() => Rebuild();

        public event RoutedEventHandler SelectedColorChanged
        {
            add => AddHandler(SelectedColorChangedEvent, value);
            remove => RemoveHandler(SelectedColorChangedEvent, value);
        }

        public Color? SelectedColor
        {
            get => (Color?)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        public IEnumerable<Color> ThemeColorsSource
        {
            get => _themeColorsSource;
            set { _themeColorsSource = value; Rebuild(); }
        }

        /// <summary>Fluent's ColorGalleryMode (defined in DorveTo): ThemeColors shows the theme colours.</summary>
        public Enum Mode
        {
            get => _mode;
            set { _mode = value; Rebuild(); }
        }

        public bool IsAutomaticColorButtonVisible
        {
            get => _isAutomaticColorButtonVisible;
            set { _isAutomaticColorButtonVisible = value; Rebuild(); }
        }

        public bool IsNoColorButtonVisible
        {
            get => _isNoColorButtonVisible;
            set { _isNoColorButtonVisible = value; Rebuild(); }
        }

        private void Rebuild()
        {
            var panel = new StackPanel();
            if (IsAutomaticColorButtonVisible)
                panel.Children.Add(TextButton("Automatic", null));
            var swatches = new WrapPanel { MaxWidth = 200 };
            var colors = _mode?.ToString() == "ThemeColors" ? (_themeColorsSource ?? Enumerable.Empty<Color>()) : StandardColors;
            foreach (var color in colors)
            {
                var swatch = new System.Windows.Controls.Button
                {
                    Width = 16, Height = 16, Margin = new Thickness(1), Background = new SolidColorBrush(color)
                };
                swatch.Click += (_, _) => SelectedColor = color;
                swatches.Children.Add(swatch);
            }
            panel.Children.Add(swatches);
            if (IsNoColorButtonVisible)
                panel.Children.Add(TextButton("No color", Colors.Transparent));
            Content = panel;
        }

        private System.Windows.Controls.Button TextButton(string text, Color? color)
        {
            var button = new System.Windows.Controls.Button { Content = text, Margin = new Thickness(1) };
            button.Click += (_, _) => SelectedColor = color;
            return button;
        }
    }

    /// <summary>Arguments of ScreenTip.HelpPressed: the help topic of the tip shown.</summary>
    public class ScreenTipHelpEventArgs : EventArgs
    {
        public ScreenTipHelpEventArgs(object helpTopic) => HelpTopic = helpTopic;

        public object HelpTopic { get; }
    }

    /// <summary>
    /// A tool tip with a title and a help topic; F1 while one is open raises HelpPressed with its
    /// topic.
    /// </summary>
    public class ScreenTip : ToolTip
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(ScreenTip));

        public static readonly DependencyProperty HelpTopicProperty =
            DependencyProperty.Register(nameof(HelpTopic), typeof(object), typeof(ScreenTip));

        private static ScreenTip _open;

        static ScreenTip()
        {
            EventManager.RegisterClassHandler(typeof(Window), Keyboard.PreviewKeyDownEvent,
                new KeyEventHandler((_, e) =>
                {
                    if (e.Key == Key.F1 && _open is { IsOpen: true } tip)
                        HelpPressed?.Invoke(tip, new ScreenTipHelpEventArgs(tip.HelpTopic));
                }));
        }

        public ScreenTip()
        {
            Opened += (_, _) => _open = this;
            Closed += (_, _) => { if (_open == this) _open = null; };
        }

        public static event EventHandler<ScreenTipHelpEventArgs> HelpPressed;

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public object HelpTopic
        {
            get => GetValue(HelpTopicProperty);
            set => SetValue(HelpTopicProperty, value);
        }
    }

    /// <summary>Arguments of a request to dismiss open popups.</summary>
    public class DismissPopupEventArgs : RoutedEventArgs
    {
    }

    /// <summary>The sizes a ribbon control may take (Large, Middle, Small), as written in XAML.</summary>
    public struct RibbonControlSizeDefinition
    {
        public RibbonControlSizeDefinition(string sizes) => Sizes = sizes;

        public string Sizes { get; }

        public override string ToString() => Sizes;
    }
}

namespace Fluent.Metro.Native
{
    /// <summary>The Windows RECT structure; field order matches the native layout.</summary>
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
