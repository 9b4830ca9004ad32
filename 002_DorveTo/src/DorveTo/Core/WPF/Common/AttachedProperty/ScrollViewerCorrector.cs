/*
 * Attached property that, when set to true on a ScrollViewer, intercepts its preview mouse-wheel
 * event. It first re-raises the wheel input from the element under the pointer so that nested
 * handlers can take it. If nobody handles it, the viewer scrolls itself, but only when it still
 * has room in that direction; otherwise the wheel is left for outer scroll viewers.
 */
namespace DorveTo.Core.WPF.Common.AttachedProperty
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class ScrollViewerCorrector
    {
        public static readonly DependencyProperty FixScrollingProperty = DependencyProperty.RegisterAttached("FixScrolling",
            typeof(bool), typeof(ScrollViewerCorrector), new FrameworkPropertyMetadata(false, OnFixScrollingPropertyChanged));

        private static List<MouseWheelEventArgs> eventList = new List<MouseWheelEventArgs>();

        public static bool GetFixScrolling(DependencyObject obj)
        {
            return (bool)obj.GetValue(FixScrollingProperty);
        }

        public static void SetFixScrolling(DependencyObject obj, bool value)
        {
            obj.SetValue(FixScrollingProperty, value);
        }

        /// <summary>
        /// Subscribes or unsubscribes the wheel handler as the value changes; setting the property
        /// on anything other than a ScrollViewer throws ArgumentException.
        /// </summary>
        public static void OnFixScrollingPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;

            if (scrollViewer == null)
            {
                throw new ArgumentException("Sender must be a ScrollViewer", "sender");
            }
            else
            {
                if ((bool)e.NewValue)
                {
                    scrollViewer.PreviewMouseWheel += ScrollViewer_PreviewMouseWheel;
                }
                else if ((bool)e.NewValue == false)
                {
                    scrollViewer.PreviewMouseWheel -= ScrollViewer_PreviewMouseWheel;
                }
            }
        }

        private static void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollControl = sender as ScrollViewer;

            if (!e.Handled && scrollControl != null)
            {
                //Prevent rerun event
                scrollControl.PreviewMouseWheel -= ScrollViewer_PreviewMouseWheel;

                //Raise event to parent scroll
                var eventArg = e.OriginalSource as UIElement;
                if (eventArg != null)
                {
                    // Re-raising the same PreviewMouseWheel args on the original source tunnels
                    // back through this viewer, which is why the handler is detached just before
                    // and reattached right after.
                    eventArg.RaiseEvent(e);
                }

                //Restore event handler
                scrollControl.PreviewMouseWheel += ScrollViewer_PreviewMouseWheel;

                //if parent scroll not handle it => trigger event to correct scroll
                if (!e.Handled)
                {
                    // A Delta above zero is a wheel-up and needs an offset above zero; otherwise
                    // scrolling down needs room left, e.g. extent 500 and viewport 200 allow it
                    // only while the offset is below 300.
                    if ((e.Delta > 0 && scrollControl.VerticalOffset != 0) ||
                        (e.Delta <= 0 && scrollControl.VerticalOffset < scrollControl.ExtentHeight - scrollControl.ViewportHeight))
                    {
                        // Marking the preview handled stops the original event, and the fresh
                        // MouseWheel event raised on this viewer lets it scroll itself while
                        // keeping the original source.
                        e.Handled = true;
                        var eventArg2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                        eventArg2.RoutedEvent = UIElement.MouseWheelEvent;
                        eventArg2.Source = e.OriginalSource;
                        scrollControl.RaiseEvent(eventArg2);
                    }
                }
            }
        }
    }
}
