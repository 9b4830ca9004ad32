/*
 * Contract that exposes a name, a version, a description, properties and a format for each
 * CacheEntry2.
 */
using System.Collections.Generic;

internal interface IMetadataProvider2
{
    string GetName();
    IDictionary<string, string> GetProperties();
    string GetVersion();
    string GetFormat(CacheEntry2 entry);
    string GetDescription();
}
