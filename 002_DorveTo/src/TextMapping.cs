/*
 * Pairs a string-to-string dictionary with an enabled flag. GetEntries returns the same dictionary
 * instance the constructor received.
 */
using System.Collections.Generic;

sealed class TextMapping {
    private readonly Dictionary<string, string> _entries;
    private readonly bool _enabled;
    public TextMapping(Dictionary<string, string> entries, bool enabled) {
        _entries = entries;
        _enabled = enabled;
    }
    public Dictionary<string, string> GetEntries() {
        return _entries;
    }
    public bool IsEnabled() {
        return _enabled;
    }
}
