/*
 * Holds two delegates, one yielding an IGeometryCalculator and one yielding an ItemPool. It never
 * invokes them, so those objects are produced only when a caller runs a returned delegate.
 */
using System;

internal sealed class ProviderPair
{
    private Func<IGeometryCalculator> firstProvider;
    private Func<ItemPool> secondProvider;

    /// <summary>
    /// Stores both arguments through the setters without null checks, and either one can be
    /// replaced later.
    /// </summary>
    public ProviderPair(
        Func<IGeometryCalculator> searchMapping,
        Func<ItemPool> readHandle)
    {
        SetFirstProvider(
            searchMapping);

        SetSecondProvider(
            readHandle);
    }

    public Func<IGeometryCalculator> GetFirstProvider()
    {
        return
            firstProvider;
    }

    public void SetFirstProvider(Func<IGeometryCalculator> value)
    {
        firstProvider = value;
    }

    public Func<ItemPool> GetSecondProvider()
    {
        return
            secondProvider;
    }

    public void SetSecondProvider(Func<ItemPool> value)
    {
        secondProvider = value;
    }
}
