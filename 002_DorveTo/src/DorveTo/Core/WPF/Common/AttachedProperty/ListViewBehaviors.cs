using System;
using System.Windows;
using System.Windows.Controls;

namespace DorveTo.Core.WPF.Common.AttachedProperty
{
    public static class ListViewBehaviors
    {
        #region Public Fields

        public static readonly DependencyProperty IsAutoUpdatingColumnWidthsProperty =
            DependencyProperty.RegisterAttached("IsAutoUpdatingColumnWidths", typeof(bool), typeof(ListViewBehaviors),
                new UIPropertyMetadata(false, OnIsAutoUpdatingColumnWidthsChanged));

        #endregion Public Fields

        #region Public Methods

        /// <summary>
        /// Touches only auto-sized columns, whose width is NaN; fixed widths are left alone.
        /// </summary>
        public static void UpdateColumnWidths(GridView gridView)
        {
            foreach (GridViewColumn col in gridView.Columns)
            {
                if (!double.IsNaN(col.Width))
                    continue;

                // Setting 0 then NaN makes WPF measure the auto column again against the current
                // items.
                col.Width = 0;
                col.Width = double.NaN;
            }
        }

        public static bool GetIsAutoUpdatingColumnWidths(ListView listView)
        {
            return (bool) listView.GetValue(IsAutoUpdatingColumnWidthsProperty);
        }

        public static void SetIsAutoUpdatingColumnWidths(ListView listView, bool value)
        {
            listView.SetValue(IsAutoUpdatingColumnWidthsProperty, value);
        }

        #endregion Public Methods

        #region Private Methods

        private static void OnIsAutoUpdatingColumnWidthsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listView = d as ListView;
            // Ignores anything that is not a ListView.
            if (listView == null || !(e.NewValue is bool))
                return;
            var pdd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty,
                typeof(ListView));
            // Adds or removes the ItemsSource watcher so column widths refresh whenever the source
            // is replaced; setting true twice adds the handler twice.
            if ((bool) e.NewValue)
                pdd.AddValueChanged(listView, OnListViewItemsSourceChanged);
            else
                pdd.RemoveValueChanged(listView, OnListViewItemsSourceChanged);
        }

        private static void OnListViewItemsSourceChanged(object sender, EventArgs e)
        {
            var listView = sender as ListView;
            // Only GridView layouts have columns to resize.
            var view = listView?.View as GridView;
            if (view != null)
                UpdateColumnWidths(view);
        }

        #endregion Private Methods

    }
}
