/*
 * Decides whether two cache entries describe the same entity by comparing a fixed set of string
 * fields from each entry's lookup cache. AreEquivalent first rejects invalid or identity-less
 * entries, then checks each key from Feilds_non_equal_check with bool_null_or_string_equal and
 * stops at the first mismatch.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

internal static class EntityComparer {
	public static bool AreEquivalent(CacheEntry a, CacheEntry b) {
		if (a == b || a.IsInvalid() || b.IsInvalid()) {
			return false;
		}

		if (!a.HasIdentity() || !b.HasIdentity()) {
			return false;
		}

		ConcurrentDictionary<string, string> aDictionary = a.GetLookupCache().StringValues;
		ConcurrentDictionary<string, string> bDictionary = b.GetLookupCache().StringValues;
		foreach (string key in Feilds_non_equal_check()) {
			if (!bool_null_or_string_equal(key, aDictionary, bDictionary)) {
				return false;
			}
		}

		return true;
	}
	private static bool bool_null_or_string_equal(string key, ConcurrentDictionary<string, string> aDictionary, ConcurrentDictionary<string, string> bDictionary) {
		string aval = String.Empty;
		string bval = String.Empty;
		// A key present in one dictionary but absent from the other is a mismatch; when both lack
		// it, both values are null and compare equal.
		if (aDictionary.TryGetValue(key, out aval)
				!= bDictionary.TryGetValue(key, out bval)) {
			return false;
		}
		// The comparison is ordinal and ignores case, so "ABC" and "abc" count as equal.
		if (String.Compare(aval, bval, StringComparison.OrdinalIgnoreCase) != 0) {
			return false;
		}
		return true;
	}
	private static List<String> Feilds_non_equal_check() {
		// Builds a new list on every call.
		return new List<String>() { StringResolver.ResolveString(-1973413939), StringResolver.ResolveString(-1973413923), StringResolver.ResolveString(-1973413910), StringResolver.ResolveString(-1973414006), StringResolver.ResolveString(-1973413971), StringResolver.ResolveString(-1973413956), StringResolver.ResolveString(-1973414058), StringResolver.ResolveString(-1973414033), StringResolver.ResolveString(-1973414018), StringResolver.ResolveString(-1973318646) };
	}
}
