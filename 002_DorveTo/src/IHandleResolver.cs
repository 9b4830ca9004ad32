/*
 * Contract that resolves native pointers by name or by handle, and can reset.
 */
using System;

internal interface IHandleResolver
{
    IBinding GetContext();
    void Reset();
    NativeHandle4 GetSnapshot();
    IntPtr Resolve(string name);
    IntPtr Resolve(IntPtr handle);
}
