/*
 * Turns the current native error code into an exception: OutOfMemory becomes OutOfMemoryException,
 * and any other code than NoError becomes a NativeException carrying the code and the operation.
 */
using System;

internal static class ErrorGuard
{
public static void ThrowIfFailed(string operation)
{
ResultCode3 code = GlApi.GetError();

if (code != ResultCode3.NoError)
{
if (code == ResultCode3.OutOfMemory)
throw new OutOfMemoryException(operation + StringResolver.ResolveString(-1973131231));

throw new NativeException(StringResolver.ResolveString(-1973322246) + code.ToString() + StringResolver.ResolveString(-1973091469) + operation);
}
}
}
