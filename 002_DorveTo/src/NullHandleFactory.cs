/// <summary>
/// Factory whose only implementation, NullHandleProvider, returns from CreateHandle a
/// SafeNativeHandle3 wrapping a null pointer.
/// </summary>
public abstract class NullHandleFactory
{
    internal abstract SafeNativeHandle3 CreateHandle();

    public static NullHandleFactory Create()
    {
        return new NullHandleProvider();
    }

    private sealed class NullHandleProvider : NullHandleFactory
    {
        internal override unsafe SafeNativeHandle3 CreateHandle()
        {
            return new SafeNativeHandle3((void*)0);
        }
    }
}
