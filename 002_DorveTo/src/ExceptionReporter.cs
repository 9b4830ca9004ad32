/*
 * Holds one process-wide log sink in a static field and forwards exceptions to it; each Log method
 * does nothing while no sink is set, so callers may report before SetLogger runs.
 */
using System;

/// <summary>
/// Forwards exceptions to the registered <see cref="ILogSink2"/> , if any.
/// </summary>
internal static class ExceptionReporter
{
	private static ILogSink2 logger;

	private static ILogSink2 GetLogger()
	{
		return logger;
	}

	/// <summary>
	/// Replaces any earlier sink; passing null turns reporting off.
	/// </summary>
	public static void SetLogger(ILogSink2 sink)
	{
		logger = sink;
	}

	public static void LogException(Exception exception, bool handled)
	{
		var sink = GetLogger();
		if (sink == null)
		{
			return;
		}

		sink.LogException(exception, handled);
	}

	public static void LogError(Exception exception, bool handled)
	{
		var sink = GetLogger();
		if (sink == null)
		{
			return;
		}

		sink.LogError(exception, handled);
	}

	public static void LogFatal(Exception exception)
	{
		var sink = GetLogger();
		if (sink == null)
		{
			return;
		}

		sink.LogFatal(exception);
	}
}
