using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace DorveTo.Core.WPF.View.View.Grid
{
	using Grid = System.Windows.Controls.Grid;

	/// <summary>
	/// Splitter built on Thumb that resizes the nearest visible columns or rows on either side,
	/// stepping over collapsed CollapsibleColumnDefinition or CollapsibleRowDefinition entries.
	/// </summary>
	public class CollapsibleAwareGridSplitter : Thumb
	{
		static CollapsibleAwareGridSplitter()
		{
			// Changing the direction reruns UpdateCursor so the cursor follows Rows or Columns;
			// the validator rejects any other value.
			ResizeDirectionProperty = DependencyProperty.Register("ResizeDirection", typeof(GridResizeDirection), typeof(CollapsibleAwareGridSplitter),
				new FrameworkPropertyMetadata(GridResizeDirection.Columns, UpdateCursor), IsValidResizeDirection);
			ResizeBehaviorProperty = DependencyProperty.Register("ResizeBehavior", typeof(GridResizeBehavior), typeof(CollapsibleAwareGridSplitter),
				new FrameworkPropertyMetadata(GridResizeBehavior.PreviousAndCurrent), IsValidResizeBehavior);
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CollapsibleAwareGridSplitter), new FrameworkPropertyMetadata(typeof(CollapsibleAwareGridSplitter)));
		}
		public CollapsibleAwareGridSplitter()
		{
			Loaded += OnLoaded;
			DragDelta += OnDragDelta;
			// The property callback only fires on change, so the default Columns cursor is set
			// here once.
			UpdateCursor(ResizeDirection);
		}

		public GridResizeDirection ResizeDirection
		{
			get => (GridResizeDirection)GetValue(ResizeDirectionProperty);
			set => SetValue(ResizeDirectionProperty, value);
		}
		public static readonly DependencyProperty ResizeDirectionProperty;
		private static bool IsValidResizeDirection(object o)
		{
			var direction = (GridResizeDirection)o;
			return direction == GridResizeDirection.Columns || direction == GridResizeDirection.Rows;
		}

		public GridResizeBehavior ResizeBehavior
		{
			get => (GridResizeBehavior)GetValue(ResizeBehaviorProperty);
			set => SetValue(ResizeBehaviorProperty, value);
		}
		public static readonly DependencyProperty ResizeBehaviorProperty;
		/// <summary>
		/// BasedOnAlignment is rejected because GetIndex1AndIndex2 has no alignment-based case.
		/// </summary>
		private static bool IsValidResizeBehavior(object o)
		{
			var behavior = (GridResizeBehavior)o;
			return
				behavior == GridResizeBehavior.CurrentAndNext ||
				behavior == GridResizeBehavior.PreviousAndCurrent ||
				behavior == GridResizeBehavior.PreviousAndNext;
		}

		/// <summary>
		/// One entry per gap between items, so the result is one shorter than the input; empty or
		/// single input gives an empty list. A splitter shows only if its right item and some
		/// earlier item are visible, e.g. [false,true,true] gives [false,true].
		/// </summary>
		public static List<bool> GetSplitterVisibility(List<bool> columnOrGridVisibility)
		{
			var previousSplitterVisibility = false;
			var columnSplitterVisibility = new List<bool>();
			for (int i = 0; i < columnOrGridVisibility.Count; i++)
			{
				if (i > 0)
					columnSplitterVisibility.Add(columnOrGridVisibility[i] && previousSplitterVisibility);

				if (columnOrGridVisibility[i])
					previousSplitterVisibility = true; // should only be true after at least the first sub item is visible
			}

			return columnSplitterVisibility;
		}

		private static void UpdateCursor(DependencyObject o, DependencyPropertyChangedEventArgs e)
			=> ((CollapsibleAwareGridSplitter)o).UpdateCursor((GridResizeDirection)e.NewValue);

		private void UpdateCursor(GridResizeDirection direction)
			=> Cursor = direction == GridResizeDirection.Rows ? Cursors.SizeNS : Cursors.SizeWE;

		public Grid Grid => (Grid)Parent;

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Grid casts Parent, so every other member relies on this check.
			if (!(Parent is Grid))
				throw new InvalidOperationException("The parent of a CollapsibleAwareGridSplitter must be a Grid.");

			if (ResizeDirection == GridResizeDirection.Columns)
			{
				// Only the splitter's own column or row is type-checked, despite what the messages
				// say.
				if (!(Grid.ColumnDefinitions[Grid.GetColumn(this)] is CollapsibleColumnDefinition))
					throw new InvalidOperationException("CollapsibleAwareGridSplitter must have CollapsibleColumnDefinitions to the left and right.");
			}
			else if (!(Grid.RowDefinitions[Grid.GetRow(this)] is CollapsibleRowDefinition))
				throw new InvalidOperationException("CollapsibleAwareGridSplitter must have CollapsibleRowDefinitions above and below.");
		}

		private void OnDragDelta(object sender, DragDeltaEventArgs e)
		{
			if (this.ResizeDirection == GridResizeDirection.Columns)
				this.MoveSplitter(e.HorizontalChange);
			else
				this.MoveSplitter(e.VerticalChange);
		}

		private void MoveSplitter(double delta)
		{
			this.GetIndex1AndIndex2(out var index1, out var index2);
			// With no visible neighbour on one side there is nothing to trade space with, so the
			// drag is ignored.
			if (index1 == null || index2 == null)
				return;

			this.GetDeltaConstraints(out var minDelta, out var maxDelta);
			// Clamped so that neither track leaves its Min/Max range.
			var cappedDelta = Math.Min(Math.Max(delta, minDelta), maxDelta);

			var actualLength1 = this.GetActualLength(index1.Value);
			var actualLength2 = this.GetActualLength(index2.Value);
			var length1 = actualLength1 + cappedDelta;
			// The total of the two tracks stays fixed: 100 and 50 dragged by +20 give 120 and 30.
			var length2 = (actualLength1 + actualLength2) - length1;

			this.SetLengths(index1.Value, length1, index2.Value, length2);
		}

		private double GetActualLength(int index)
			=> this.ResizeDirection == GridResizeDirection.Columns ? this.Grid.ColumnDefinitions[index].ActualWidth : this.Grid.RowDefinitions[index].ActualHeight;

		private double GetMinLength(int index)
			=> this.ResizeDirection == GridResizeDirection.Columns ? this.Grid.ColumnDefinitions[index].MinWidth : this.Grid.RowDefinitions[index].MinHeight;

		private double GetMaxLength(int index)
			=> this.ResizeDirection == GridResizeDirection.Columns ? this.Grid.ColumnDefinitions[index].MaxWidth : this.Grid.RowDefinitions[index].MaxHeight;

		private void GetDeltaConstraints(out double minDelta, out double maxDelta)
		{
			this.GetIndex1AndIndex2(out var index1, out var index2);
			if (index1 == null || index2 == null)
			{
				minDelta = double.MinValue;
				maxDelta = double.MaxValue;
				return;
			}

			var actualLength1 = this.GetActualLength(index1.Value);
			var minLength1 = this.GetMinLength(index1.Value);
			var maxLength1 = this.GetMaxLength(index1.Value);

			var actualLength2 = this.GetActualLength(index2.Value);
			var minLength2 = this.GetMinLength(index2.Value);
			var maxLength2 = this.GetMaxLength(index2.Value);

			// Shrinking track one is limited by its own minimum and by how far track two may still
			// grow; e.g. actual 100, min 40 and the other's max 70 with actual 50 give -20.
			minDelta = -Math.Min(actualLength1 - minLength1, maxLength2 - actualLength2);
			maxDelta = Math.Min(maxLength1 - actualLength1, actualLength2 - minLength2);
		}

		/// <summary>
		/// Fills null for a side with no visible track, so callers must check both.
		/// </summary>
		private void GetIndex1AndIndex2(out int? index1, out int? index2)
		{
			Func<int, bool> isInvisible;
			int gridColumnOrRow;
			int count;

			if (this.ResizeDirection == GridResizeDirection.Columns)
			{
				isInvisible = index =>
				{
					var columnDefinition = this.Grid.ColumnDefinitions[index] as CollapsibleColumnDefinition;
					// Definitions that are not collapsible count as visible, because only Visible
					// == false counts as invisible.
					return columnDefinition?.Visible == false;
				};
				gridColumnOrRow = Grid.GetColumn(this);
				count = this.Grid.ColumnDefinitions.Count;
			}
			else
			{
				isInvisible = index =>
				{
					var rowDefinition = this.Grid.RowDefinitions[index] as CollapsibleRowDefinition;
					return rowDefinition?.Visible == false;
				};
				gridColumnOrRow = Grid.GetRow(this);
				count = this.Grid.RowDefinitions.Count;
			}

			int? firstVisibleBefore = null;
			for (int i = gridColumnOrRow - 1; i >= 0; i--)
			{
				if (!isInvisible(i))
				{
					firstVisibleBefore = i;
					break;
				}
			}

			int? firstVisibleAfter = null;
			for (int i = gridColumnOrRow + 1; i < count; i++)
			{
				if (!isInvisible(i))
				{
					firstVisibleAfter = i;
					break;
				}
			}

			switch (ResizeBehavior)
			{
				// The splitter's own track is used as is, even when it is hidden.
				case GridResizeBehavior.CurrentAndNext:
					index1 = gridColumnOrRow;
					index2 = firstVisibleAfter;
					break;
				case GridResizeBehavior.PreviousAndCurrent:
					index1 = firstVisibleBefore;
					index2 = gridColumnOrRow;
					break;
				default:
					index1 = firstVisibleBefore;
					index2 = firstVisibleAfter;
					break;
			}
		}

		/// <summary>
		/// Every other star track is rewritten to its current pixel size as a star weight, so the
		/// new weights share one scale and the rest of the layout stays put while the two tracks
		/// change.
		/// </summary>
		private void SetLengths(int index1, double length1, int index2, double length2)
		{
			ColumnDefinition columnDefinition = default;
			RowDefinition rowDefinition = default;

			var index = 0;
			if (this.ResizeDirection == GridResizeDirection.Rows)
			{
				foreach (var groupRowDefinition in this.Grid.RowDefinitions)
				{
					rowDefinition = groupRowDefinition; // this must be here so that if there is a NRE, it can be context sensitive for debugging
					if (index == index1)
						rowDefinition.Height = new GridLength(length1, GridUnitType.Star);
					else if (index == index2)
						rowDefinition.Height = new GridLength(length2, GridUnitType.Star);
					else if (rowDefinition.Height.IsStar)
						rowDefinition.Height = new GridLength(rowDefinition.ActualHeight, GridUnitType.Star);
					index++;
				}
			}
			else
			{
				foreach (var groupColumnDefinition in this.Grid.ColumnDefinitions)
				{
					columnDefinition = groupColumnDefinition; // this must be here so that if there is a NRE, it can be context sensitive for debugging
					if (index == index1)
						columnDefinition.Width = new GridLength(length1, GridUnitType.Star);
					else if (index == index2)
						columnDefinition.Width = new GridLength(length2, GridUnitType.Star);
					else if (columnDefinition.Width.IsStar)
						columnDefinition.Width = new GridLength(columnDefinition.ActualWidth, GridUnitType.Star);
					index++;
				}
			}
		}
	}

	/// <summary>
	/// A column that drops to zero width when Visible is false and gets its normal width back when
	/// it turns true again.
	/// </summary>
	public class CollapsibleColumnDefinition : ColumnDefinition
	{
		static CollapsibleColumnDefinition()
		{
			VisibleProperty = DependencyProperty.Register("Visible", typeof(Boolean), typeof(CollapsibleColumnDefinition), new PropertyMetadata(true, OnVisibleChanged));
			// Default width is 1* with coercion, so a hidden column stays at zero whatever Width
			// is set to.
			WidthProperty.OverrideMetadata(typeof(CollapsibleColumnDefinition), new FrameworkPropertyMetadata(new GridLength(1, GridUnitType.Star), null, CoerceWidth));
			MinWidthProperty.OverrideMetadata(typeof(CollapsibleColumnDefinition), new FrameworkPropertyMetadata(0.0, null, CoerceMinWidth));
		}

		public static DependencyProperty VisibleProperty;
		public bool Visible
		{
			get => (bool)GetValue(VisibleProperty);
			set => SetValue(VisibleProperty, value);
		}
		public static void SetVisible(DependencyObject obj, bool nVisible)
			=> obj.SetValue(VisibleProperty, nVisible);
		public static bool GetVisible(DependencyObject obj)
			=> (bool)obj.GetValue(VisibleProperty);

		private static void OnVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			// Re-coercing makes WPF use the stored Width/MinWidth again once Visible is true.
			obj.CoerceValue(WidthProperty);
			obj.CoerceValue(MinWidthProperty);
		}

		private static object CoerceWidth(DependencyObject obj, object nValue)
		{
			if (!((CollapsibleColumnDefinition)obj).Visible)
				return new GridLength(0);
			return nValue;
		}

		private static object CoerceMinWidth(DependencyObject obj, object nValue)
		{
			if (!((CollapsibleColumnDefinition)obj).Visible)
				return 0.0d;
			return nValue;
		}
	}
}
