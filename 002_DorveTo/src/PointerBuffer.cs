/*
 * Value wrapper around a native handle that reads the element count and elements through
 * CoreFoundation.GetCount and GetItem. It holds no data of its own, so every read goes back to the
 * handle.
 */
using System;

internal struct PointerBuffer
{
    private nint handle;

    public PointerBuffer(
        nint pBuffer)
    {
        SetHandle(
            pBuffer);
    }

    public nint GetHandle()
    {
        return
            handle;
    }

    public void SetHandle(
        nint value)
    {
        handle = value;
    }

    public int Count
    {
        get
        {
            var result =
                CoreFoundation.GetCount(
                    GetHandle());

            return result;
        }
    }

    public nint this[int index]
    {
        get
        {
            // Count is fetched again on every index, so each element read makes two native calls.
            // The upper bound is checked before a negative index.
            if (index >= Count)
            {
                throw new IndexOutOfRangeException();
            }

            if (index < 0)
            {
                throw new IndexOutOfRangeException();
            }

            return CoreFoundation.GetItem(GetHandle(), index);
        }
    }
}
