using System.Collections.ObjectModel;

/// <summary>
/// A collection of <see cref="NamedItem"/> s which can be accessed by their name.
/// </summary>
internal sealed class ItemByNameCollection : KeyedCollection<string, NamedItem>
{
	protected override string GetKeyForItem(NamedItem item)
	{
		// The name is the key, so adding a second item with the same name throws.
		return item.GetName();
	}
}
