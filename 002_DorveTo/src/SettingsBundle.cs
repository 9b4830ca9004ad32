/*
 * Reads a text document into a PropertyBag and splits it into five keyed record collections plus a
 * dictionary of all other root items. It can also write these back to text. ParseBundle first
 * copies every non-reserved key into the root items. It then turns each reserved array into
 * records indexed by a string taken from the record itself. Serialize writes each collection as a
 * nested PropertyBag keyed by its dictionary keys, then copies the root items, and formats the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

/// <summary>Holds the named record collections of a project together with all remaining root items.</summary>
internal sealed class SettingsBundle {
	/// <summary>Keys of the record collections; items under these keys are not kept as root items.</summary>
	private static readonly IEnumerable<string> _reservedKeys = new[] {
		StringResolver.ResolveString(-1973313515),
		StringResolver.ResolveString(-1973313501),
		StringResolver.ResolveString(-1973313474),
		StringResolver.ResolveString(-1973313088),
		StringResolver.ResolveString(-1973313070)
	};

	/// <summary>Stores the items that do not belong to one of the record collections.</summary>
	private readonly IDictionary<string, Item> _rootItems;

	/// <summary>
	/// Each collection starts empty. The getter returns the live dictionary, which ParseBundle
	/// fills in place. A setter stores the given dictionary as it is, so passing null makes
	/// Serialize throw when it enumerates that collection.
	/// </summary>
	private Dictionary<string, CacheEntry2> _primaryEntries = new Dictionary<string, CacheEntry2>();
	private Dictionary<string, LayerRecord> _secondaryEntries = new Dictionary<string, LayerRecord>();
	private Dictionary<string, ProductLicense> _tertiaryEntries = new Dictionary<string, ProductLicense>();
	private Dictionary<string, ServerProfile> _quaternaryEntries = new Dictionary<string, ServerProfile>();
	private Dictionary<string, Route> _quinaryEntries = new Dictionary<string, Route>();

	public SettingsBundle(IDictionary<string, Item> rootItems) {
		// A null argument becomes an empty dictionary, so GetRootItems never returns null. Any
		// other dictionary is stored as the caller's own instance.
		if (rootItems == null) {
			rootItems = new Dictionary<string, Item>();
		}

		_rootItems = rootItems;
	}

	public Dictionary<string, CacheEntry2> GetPrimaryEntries() {
		return _primaryEntries;
	}

	public void SetPrimaryEntries(Dictionary<string, CacheEntry2> entries) {
		_primaryEntries = entries;
	}

	public Dictionary<string, LayerRecord> GetSecondaryEntries() {
		return _secondaryEntries;
	}

	public void SetSecondaryEntries(Dictionary<string, LayerRecord> entries) {
		_secondaryEntries = entries;
	}

	public Dictionary<string, ProductLicense> GetTertiaryEntries() {
		return _tertiaryEntries;
	}

	public void SetTertiaryEntries(Dictionary<string, ProductLicense> entries) {
		_tertiaryEntries = entries;
	}

	public Dictionary<string, ServerProfile> GetQuaternaryEntries() {
		return _quaternaryEntries;
	}

	public void SetQuaternaryEntries(Dictionary<string, ServerProfile> entries) {
		_quaternaryEntries = entries;
	}

	public Dictionary<string, Route> GetQuinaryEntries() {
		return _quinaryEntries;
	}

	public void SetQuinaryEntries(Dictionary<string, Route> entries) {
		_quinaryEntries = entries;
	}

	public IDictionary<string, Item> GetRootItems() {
		return _rootItems;
	}

	/// <summary>Restores a bundle from its text form.</summary>
	/// <remarks>The keys of the record collections are reserved; every other key is kept as a root item.</remarks>
	internal static SettingsBundle ParseBundle(string text) {
		PropertyBag bag = PropertyBag.Parse(text);
		var bundle = new SettingsBundle(ExtractRootItems(bag));

		// Each collection is optional; a missing key leaves it empty. Array elements that are not
		// PropertyBags are dropped by OfType.
		if (bag.ContainsKey(StringResolver.ResolveString(-1973313515))) {
			foreach (var entryBag in Extensions.EnumerateArray((IEnumerable<Item>)bag[StringResolver.ResolveString(-1973313515)]).OfType<PropertyBag>()) {
				CacheEntry2 entry = CacheEntry2.FromMap(entryBag);
				// Assigning through the indexer means a later entry with the same id replaces an
				// earlier one instead of throwing.
				bundle.GetPrimaryEntries()[entry.GetId().ToString()] = entry;
			}
		}

		if (bag.ContainsKey(StringResolver.ResolveString(-1973313501))) {
			foreach (var entryBag in Extensions.EnumerateArray((IEnumerable<Item>)bag[StringResolver.ResolveString(-1973313501)]).OfType<PropertyBag>()) {
				LayerRecord layer = LayerRecord.FromNode(entryBag);
				// Layers are keyed by the string form of their descriptor. Like the other
				// collections, a repeated key keeps the last layer.
				bundle.GetSecondaryEntries()[layer.ToDescriptor().ToString()] = layer;
			}
		}

		if (bag.ContainsKey(StringResolver.ResolveString(-1973313474))) {
			foreach (var entryBag in Extensions.EnumerateArray((IEnumerable<Item>)bag[StringResolver.ResolveString(-1973313474)]).OfType<PropertyBag>()) {
				ProductLicense license = ProductLicense.FromElement(entryBag);
				// Licenses are keyed by the string form of their summary.
				bundle.GetTertiaryEntries()[license.CreateSummary().ToString()] = license;
			}
		}

		if (bag.ContainsKey(StringResolver.ResolveString(-1973313088))) {
			foreach (var entryBag in Extensions.EnumerateArray((IEnumerable<Item>)bag[StringResolver.ResolveString(-1973313088)]).OfType<PropertyBag>()) {
				ServerProfile profile = ServerProfile.FromPropertyBag(entryBag);
				// Profiles are keyed by the string form of their connection info.
				bundle.GetQuaternaryEntries()[profile.CreateConnectionInfo().ToString()] = profile;
			}
		}

		if (bag.ContainsKey(StringResolver.ResolveString(-1973313070))) {
			foreach (var entryBag in Extensions.EnumerateArray((IEnumerable<Item>)bag[StringResolver.ResolveString(-1973313070)]).OfType<PropertyBag>()) {
				Route route = Route.FromMap(entryBag);
				bundle.GetQuinaryEntries()[route.GetId().ToString()] = route;
			}
		}

		return bundle;
	}

	/// <summary>Collects every item whose key is not one of the reserved keys.</summary>
	private static IDictionary<string, Item> ExtractRootItems(PropertyBag bag) {
		// Keeps every pair whose key matches none of the reserved keys, ignoring case, and copies
		// it into a new dictionary.
		return bag.Where(kvp => !_reservedKeys.Any(key => string.Equals(kvp.Key, key, StringComparison.OrdinalIgnoreCase)))
		          .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
	}

	/// <summary>Writes the bundle to its text form.</summary>
	internal string Serialize() {
		// All five reserved keys are always written, as empty bags when a collection has no
		// records.
		var root = new PropertyBag();

		var primary = new PropertyBag();
		foreach (KeyValuePair<string, CacheEntry2> entry in GetPrimaryEntries()) {
			primary[entry.Key] = entry.Value.ToMap();
		}
		root[StringResolver.ResolveString(-1973313515)] = primary;

		var secondary = new PropertyBag();
		foreach (KeyValuePair<string, LayerRecord> entry in GetSecondaryEntries()) {
			secondary[entry.Key] = entry.Value.BuildNode();
		}
		root[StringResolver.ResolveString(-1973313501)] = secondary;

		var tertiary = new PropertyBag();
		foreach (KeyValuePair<string, ProductLicense> entry in GetTertiaryEntries()) {
			tertiary[entry.Key] = entry.Value.BuildNode();
		}
		root[StringResolver.ResolveString(-1973313474)] = tertiary;

		var quaternary = new PropertyBag();
		foreach (KeyValuePair<string, ServerProfile> entry in GetQuaternaryEntries()) {
			quaternary[entry.Key] = entry.Value.ToPropertyBag();
		}
		root[StringResolver.ResolveString(-1973313088)] = quaternary;

		var quinary = new PropertyBag();
		foreach (KeyValuePair<string, Route> entry in GetQuinaryEntries()) {
			quinary[entry.Key] = entry.Value.ToMap();
		}
		root[StringResolver.ResolveString(-1973313070)] = quinary;

		// Root items are written after the collections. A root item stored under a reserved key
		// would therefore replace that collection's output.
		foreach (KeyValuePair<string, Item> item in GetRootItems()) {
			root[item.Key] = item.Value;
		}

		// The formatter runs in default mode with no trace options.
		var settings = new FormatterSettings();
		settings.SetMode(FormatMode.Default);
		return TraceFormatter.Format(root, TraceOptions.None, settings);
	}
}
