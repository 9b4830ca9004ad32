/*
 * Wrappers that wait on a ManualResetEvent, with a timeout in milliseconds or as a TimeSpan,
 * returning true if it was signalled in time.
 */
using System;
using System.Threading;

internal static class ManualResetEventExtensions
{
	public static bool WaitForSignal(this ManualResetEvent resetEvent, int millisecondsTimeout)
	{
		return resetEvent.WaitOne(millisecondsTimeout, false);
	}

	public static bool WaitForSignal(this ManualResetEvent resetEvent, TimeSpan timeout)
	{
		return resetEvent.WaitOne(timeout, false);
	}
}
