/*
 * Contract for a property node: count, value access, child lookup, and asynchronous processing
 * that reports progress through a callback.
 */
using System;
using System.Threading.Tasks;

internal interface IPropertyNode
{
    int GetCount();
    object GetValue();
    void SetValue(object value, string name);
    ConfigSnapshot GetChild(string name);
    Task<ProjectLoadResult> ProcessAsync(object source, string path, Func<double, string, Task> reportProgress, bool force);
}
