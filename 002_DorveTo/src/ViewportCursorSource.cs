/*
 * Loads cursors from embedded resources, keyed by integer, and sets the viewport view model's
 * active cursor to one of them. SaveTexts replaces the whole set, storing null for an empty
 * resource name. DeleteText looks up a key that SaveTexts stored; an unknown key throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.WPF.ViewModel;

internal sealed class ViewportCursorSource : ICursorSource
{
	private readonly System.Func<Viewport3DViewModel> viewModelFactory;

	private Viewport3DViewModel viewModel;

	private readonly IDictionary<int, Cursor> cursors;

	public ViewportCursorSource(System.Func<Viewport3DViewModel> a)
	{
		viewModelFactory = a;
		cursors = new Dictionary<int, Cursor>();
	}

	private Viewport3DViewModel GetViewModel()
	{
		// The view model is created on first use and then reused.
		return viewModel ?? (viewModel = viewModelFactory());
	}

	Task ICursorSource.SaveTexts(IDictionary<int, string> a)
	{
		cursors.Clear();
		foreach (var item in a)
		{
			// Passing true asks WPF to scale the cursor with the display DPI.
			Cursor value = (string.IsNullOrEmpty(item.Value) ? null : new Cursor(ResourceFacade.ReadEmbeddedResourceAsStream(item.Value), true));
			cursors.Add(item.Key, value);
		}
		return Task.CompletedTask;
	}

	Task ICursorSource.DeleteText(int a)
	{
		GetViewModel().ActiveCursor = cursors[a];
		return Task.CompletedTask;
	}
}
