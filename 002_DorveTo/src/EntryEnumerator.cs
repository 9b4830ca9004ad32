/*
 * Delegate that turns a source object into a sequence of key-value pairs of objects.
 */
using System.Collections.Generic;

internal delegate IEnumerable<KeyValuePair<object, object>> EntryEnumerator(object source);
