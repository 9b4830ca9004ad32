/*
 * Shows dialogs and returns bool? results, either from a window factory or by creating a new
 * TControl with a title and optional data context.
 */
using System;
using System.Windows;
using System.Windows.Controls;

internal interface IDialogService2
{
	bool? ShowDialog(Func<Window> getDialog);

	bool? ShowDialog<TControl>(string windowTitle) where TControl : UserControl, new();

	bool? ShowDialog<TControl>(string windowTitle, object dataContext) where TControl : UserControl, new();

	/// <summary>
	/// The title arrives as an observable string stream instead of a fixed string.
	/// </summary>
	bool? ShowDialog<TControl>(IObservable<string> windowTitle, object dataContext) where TControl : UserControl, new();
}
