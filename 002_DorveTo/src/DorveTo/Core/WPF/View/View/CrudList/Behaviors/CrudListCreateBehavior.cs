/*
 * Turns a text box and a button into a "create" input. When the text box gets focus, Enter or a
 * mouse-up on the button runs CreateCommand with the text. It then raises LayerCreated, clears the
 * text and refocuses the text box. Any visibility change of the text box clears the text and
 * unhooks the key and mouse handlers until the next focus. Register unhooks before hooking, so
 * handlers are never attached twice.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace DorveTo.Core.WPF.View.View.CrudList.Behaviors
	{
	internal class CrudListCreateBehavior : Behavior<UIElement>
		{

		public static readonly DependencyProperty CreateCommandProperty = DependencyProperty.Register("CreateCommand", typeof(ICommand), typeof(CrudListCreateBehavior));
		
		public const string TexBoxName = "createTexBox";
		public const string ButtonName = "createButton";

		/// <summary>
		/// True while the key and mouse handlers are attached, so Unregister detaches only what
		/// Register attached.
		/// </summary>
		private bool _registred;

		private TextBox _texBox;
		private Control _button;

		public CrudListCreateBehavior()
			{
			// An empty handler, so LayerCreated() can be raised without a null check.
			LayerCreated += () => { };
			}

		public ICommand CreateCommand
			{
			get => (ICommand)GetValue(CreateCommandProperty);
			set => SetValue(CreateCommandProperty, value);
			}

		public event Action LayerCreated;

		private void TexBoxOnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs eventArgs)
		{
			// Returns focus to the element that lost it when focus moves to a ComboBoxItem.
			if (eventArgs.NewFocus is ComboBoxItem)
				eventArgs.OldFocus.Focus();
		}

		private void AssociatedObjectOnGotFocus(object sender, RoutedEventArgs routedEventArgs)
			{
			Register();
			}

		private void Register()
			{
			Unregister();
			_registred = true;
			_texBox.KeyDown += TextBoxOnKeyDown;
			_button.PreviewMouseUp += ElementOnPreviewMouseUp;
			}

		private void ElementOnPreviewMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
			{
			// Empty text creates nothing, and the text box keeps its focus and content.
			if(string.IsNullOrEmpty(_texBox.Text))
				return;

			CreateCommand?.Execute(_texBox.Text);

			LayerCreated();

			_texBox.Text = string.Empty;
			_texBox.Focus();
			}

		private void TextBoxOnKeyDown(object sender, KeyEventArgs keyEventArgs)
			{
			if(string.IsNullOrEmpty(_texBox.Text))
				return;

			// Enter creates. Escape skips creation but still clears the text below. Any other key
			// returns unhandled, so it reaches the text box normally.
			switch (keyEventArgs.Key)
				{
				case Key.Return:
					CreateCommand?.Execute(_texBox.Text);
					LayerCreated();
					break;
				case Key.Escape:
					break;
				default:
					return;
				}

			// Stops Enter and Escape from routing further after they are used here.
			keyEventArgs.Handled = true;

			_texBox.Text = string.Empty;
			_texBox.Focus();
			}

		private void Unregister()
			{
			if(_registred == false)
				return;

			_button.PreviewMouseUp -= ElementOnPreviewMouseUp;
			_texBox.KeyDown -= TextBoxOnKeyDown;

			_registred = false;
			}

		/// <summary>
		/// Fires both on hiding and on showing. Handlers attach again on the next GotFocus.
		/// </summary>
		private void AssociatedObjectOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
			{
			_texBox.Text = string.Empty;
			Unregister();
			}

		protected override void OnDetaching()
			{
			_texBox.GotFocus -= AssociatedObjectOnGotFocus;
			_texBox.IsVisibleChanged -= AssociatedObjectOnIsVisibleChanged;
            _texBox.LostKeyboardFocus -= TexBoxOnLostKeyboardFocus;
			}
		}
	}
