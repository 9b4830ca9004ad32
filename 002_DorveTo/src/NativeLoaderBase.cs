using System;

internal abstract class NativeLoaderBase : NativeStringHelper
{
    internal IntPtr[] addresses;
    internal byte[] buffer;
    internal int[] indices;

    protected override IntPtr ToNativeString(string value)
    {
        // Throws NullKeyException when the current factory is null or is not an IHandleResolver.
        IHandleResolver resolver = Factories.FindCurrent() as IHandleResolver;
        if (resolver == null)
        {
            throw new NullKeyException();
        }
        return resolver.Resolve(value);
    }
}
