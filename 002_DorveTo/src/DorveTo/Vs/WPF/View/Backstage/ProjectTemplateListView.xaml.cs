/*
 * Code-behind for a template list whose items are ProjectTemplateListItem objects supplied through
 * ItemsSource. The rename TextBox handlers work together. Showing or loading the box focuses it,
 * gaining focus selects all text, and a first click only takes focus so the selection survives.
 * Return or Escape then hands off to the item to commit or cancel. The list item handlers copy
 * hover state into the item's IsMouseOver.
 */
namespace DorveTo.Vs.WPF.View.Backstage
{
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using DorveTo.Vs.WPF.ViewModel.Backstage;

	public partial class ProjectTemplateListView : UserControl
	{
		public ProjectTemplateListView() => InitializeComponent();

		/// <summary>
		/// The registration passes no metadata, so ItemsSource defaults to null until a binding or
		/// the setter supplies a sequence.
		/// </summary>
		private static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable<ProjectTemplateListItem>),
			typeof(ProjectTemplateListView));

		public IEnumerable<ProjectTemplateListItem> ItemsSource
		{
			get => (IEnumerable<ProjectTemplateListItem>)GetValue(ItemsSourceProperty);

			set => SetValue(ItemsSourceProperty, value);
		}

		private void RenameTemplateTextBox_OnGotKeyboardFocus(object sender, RoutedEventArgs e)
		{
			if (sender is TextBox textBox)
			{
				textBox.SelectAll();
			}
		}

		/// <summary>
		/// Without marking the event handled, the click would go on to place the caret and undo the
		/// select-all done on focus. Once the box holds focus, clicks pass through normally.
		/// </summary>
		private void RenameTemplateTextBox_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (sender is TextBox textBox)
			{
				if (!textBox.IsKeyboardFocusWithin)
				{
					textBox.Focus();
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Only Return and Escape act, and only when the box's DataContext is a
		/// ProjectTemplateListItem. Return calls StopRenaming and Escape calls CancelRenaming,
		/// while every other key is ignored.
		/// </summary>
		private void RenameTemplateTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			if (sender is TextBox textBox)
			{
				if (e.Key == Key.Return)
				{
					if (textBox.DataContext is ProjectTemplateListItem projectTemplateListItem)
					{
						projectTemplateListItem.StopRenaming();
					}
				}
				else if (e.Key == Key.Escape)
				{
					if (textBox.DataContext is ProjectTemplateListItem projectTemplateListItem)
					{
						projectTemplateListItem.CancelRenaming();
					}
				}
			}
		}

		/// <summary>
		/// Focusing here triggers the GotKeyboardFocus handler, so the text is selected as soon as
		/// the box appears.
		/// </summary>
		private void RenameTemplateTextBox_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is TextBox textBox)
			{
				if ((bool)e.NewValue)
				{
					textBox.Focus();
				}
			}
		}

		/// <summary>
		/// Covers a box that is already visible when it loads, giving it the same focus and
		/// select-all behaviour.
		/// </summary>
		private void RenameTemplateTextBox_OnLoaded(object sender, RoutedEventArgs e)
		{
			if (sender is TextBox textBox)
			{
				if (textBox.IsVisible)
				{
					textBox.Focus();
				}
			}
		}

		/// <summary>
		/// Setting IsMouseOver on the data item lets item-level bindings react to hover, and the
		/// leave handler resets it.
		/// </summary>
		private void ListItem_OnMouseEnter(object sender, MouseEventArgs e)
		{
			if (sender is ListViewItem listItem)
			{
				if (listItem.DataContext is ProjectTemplateListItem projectTemplateListItem)
				{
					projectTemplateListItem.IsMouseOver = true;
				}
			}
		}

		private void ListItem_OnMouseLeave(object sender, MouseEventArgs e)
		{
			if (sender is ListViewItem listItem)
			{
				if (listItem.DataContext is ProjectTemplateListItem projectTemplateListItem)
				{
					projectTemplateListItem.IsMouseOver = false;
				}
			}
		}
	}
}
