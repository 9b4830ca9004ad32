using System.Windows;
using System.Windows.Controls;

namespace DorveTo.Core.WPF.View.View.Grid
{
	/// <summary>
	/// A row that drops to zero height when Visible is false and gets its normal height back when
	/// it turns true again, as CollapsibleColumnDefinition does for columns.
	/// </summary>
	public class CollapsibleRowDefinition : RowDefinition
	{
		static CollapsibleRowDefinition()
		{
			VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(CollapsibleRowDefinition), new PropertyMetadata(true, OnVisibleChanged));
			HeightProperty.OverrideMetadata(typeof(CollapsibleRowDefinition), new FrameworkPropertyMetadata(new GridLength(1, GridUnitType.Star), null, CoerceHeight));
			MinHeightProperty.OverrideMetadata(typeof(CollapsibleRowDefinition), new FrameworkPropertyMetadata(0.0, null, CoerceMinHeight));
		}

		public static DependencyProperty VisibleProperty;

		public bool Visible
		{
			get => (bool)GetValue(VisibleProperty);
			set => SetValue(VisibleProperty, value);
		}

		private static void OnVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			obj.CoerceValue(HeightProperty);
			obj.CoerceValue(MinHeightProperty);
		}

		private static object CoerceHeight(DependencyObject obj, object nValue)
			=> ((CollapsibleRowDefinition)obj).Visible ? nValue : new GridLength(0);

		private static object CoerceMinHeight(DependencyObject obj, object nValue)
			=> ((CollapsibleRowDefinition)obj).Visible ? nValue : 0.0d;
	}
}
