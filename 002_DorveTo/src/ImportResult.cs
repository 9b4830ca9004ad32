using System.Collections.Generic;
using DorveTo.Core.Common.Toolkit.Validation;

/// <summary>
/// What an importer read from a file: the features, and a message when the file could not be read
/// whole (null when all went well).
/// </summary>
internal sealed class ImportResult
{
	private readonly List<DrawableItem> items;

	public ImportResult(List<DrawableItem> items, ValidationMessage validationMessage)
	{
		this.items = items;
		ValidationMessage = validationMessage;
	}

	public ValidationMessage ValidationMessage { get; }

	public List<DrawableItem> GetItems()
	{
		return items;
	}
}
