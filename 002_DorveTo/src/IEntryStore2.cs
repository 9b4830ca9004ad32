/*
 * Contract to save indexed entries under a key, check values singly or in bulk, and reset.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

internal interface IEntryStore2
{
    Task SaveEntriesAsync(string key, IDictionary<int, ItemDescriptor> entries, bool overwrite);
    Task<bool> CheckValueAsync(int index, double value, string text);
    Task<bool> CheckValueAsync(IDictionary<int, Tuple<double?, string>> values);
    Task ResetAsync();
}
