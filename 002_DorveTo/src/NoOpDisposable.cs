/*
 * A process-wide shared IDisposable whose Dispose does nothing.
 */
using System;

internal sealed class NoOpDisposable : IDisposable
{
	#region Singleton

	private static readonly NoOpDisposable _singleton = new NoOpDisposable();

	public static NoOpDisposable GetInstance()
	{
		return _singleton;
	}

	#endregion

	public void Dispose()
	{
	}
}
