// Stand-in for the Fluent.Ribbon library, which no registry serves: the controls that DorveTo's
// views name, as plain WPF controls. The project's own Fluent files stay in 002_DorveTo.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:fluent-ribbon", "Fluent")]

namespace Fluent
{
    /// <summary>The main window with a ribbon: a plain window here.</summary>
    public class RibbonWindow : Window
    {
    }

    /// <summary>The status bar at the foot of a ribbon window.</summary>
    public class StatusBar : System.Windows.Controls.Primitives.StatusBar
    {
    }

    /// <summary>A ribbon button with a header.</summary>
    public class Button : System.Windows.Controls.Button
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(Button));

        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register(nameof(Size), typeof(object), typeof(Button));

        public object Size
        {
            get => GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
    }

    /// <summary>A ribbon toggle button with a header.</summary>
    public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(ToggleButton));

        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register(nameof(Size), typeof(object), typeof(ToggleButton));

        public object Size
        {
            get => GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
    }
}
