/*
 * Loads records given as a list of string-to-string dictionaries.
 */
using System.Collections.Generic;

internal interface IRecordLoader
{
    void LoadRecords(List<Dictionary<string, string>> records);
}
