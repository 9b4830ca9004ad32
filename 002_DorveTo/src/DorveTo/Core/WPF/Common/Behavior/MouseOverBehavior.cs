/*
 * Attached property that, once set on a FrameworkElement, writes the element's DataContext into
 * the property on every mouse enter; because it binds two-way by default, a binding on it pushes
 * the hovered item to its source. Elements are tracked in a shared static list guarded by a lock.
 * Each element is dropped, along with its handlers, on Unloaded and registered again on the next
 * Loaded.
 */
using System.Collections.Generic;

namespace DorveTo.Core.WPF.Common.Behavior
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public static class MouseOverBehavior
    {
        public static readonly DependencyProperty MouseOverProperty = DependencyProperty.RegisterAttached(
            "MouseOver",
            typeof(object),
            typeof(MouseOverBehavior),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnMouseOverChanged)
        );

        private static readonly List<FrameworkElement> registeredElements = new List<FrameworkElement>();
        private static readonly object LockObject = new object();

        public static void SetMouseOver(FrameworkElement element, object value)
        {
            element.SetValue(MouseOverProperty, value);
        }

        private static void OnMouseOverChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            var element = depObj as FrameworkElement;
            if (element == null) return;

            // Elements are removed from the static list when they unload and are registered again
            // when they load.
            if (registeredElements.Contains(element)) return;

            lock (LockObject)
            {
                // Checked again inside the lock so that two callers who both passed the first
                // check cannot subscribe the same element twice.
                if (registeredElements.Contains(element)) return;

                registeredElements.Add(element);

                element.MouseEnter += OnElementMouseEnter;
                element.Unloaded += OnElementUnloaded;
            }
        }

        private static void OnElementMouseEnter(object sndr, MouseEventArgs e)
        {
            // This set runs OnMouseOverChanged again, which returns early because the element is
            // already registered.
            SetMouseOver((FrameworkElement)sndr, ((FrameworkElement)sndr).DataContext);
        }

        private static void OnElementUnloaded(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            lock (LockObject)
            {
                registeredElements.Remove(element);
                element.MouseEnter -= OnElementMouseEnter;
                element.Unloaded -= OnElementUnloaded;
                element.Loaded -= OnElementLoaded;
                // Removing before adding leaves exactly one Loaded subscription even if the
                // element unloads repeatedly.
                element.Loaded += OnElementLoaded;
            }
        }

        private static void OnElementLoaded(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            element.Loaded -= OnElementLoaded;
            OnMouseOverChanged(element, default(DependencyPropertyChangedEventArgs));
        }
    }
}
