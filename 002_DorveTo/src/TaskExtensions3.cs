using System;
using System.Threading;
using System.Threading.Tasks;

internal static class TaskExtensions3
{
	/// <summary>
	/// GetAwaiter().GetResult() rethrows the task's own exception instead of an AggregateException.
	/// </summary>
	public static void GetResultSync(this Task task)
	{
		if (task == null)
		{
			throw new ArgumentNullException(StringResolver.ResolveString(-1973200754));
		}
		task.GetAwaiter().GetResult();
	}

	public static void GetResultSync(this Task task, CancellationToken cancellationToken)
	{
		if (task == null)
		{
			throw new ArgumentNullException(StringResolver.ResolveString(-1973200747));
		}
		try
		{
			// Wait wraps faults in AggregateException; the first inner exception is rethrown after
			// unwrapping, while cancellation surfaces as OperationCanceledException.
			task.Wait(cancellationToken);
		}
		catch (AggregateException ex)
		{
			throw ExceptionUnwrapper.Rethrow(ex.InnerException);
		}
	}

	public static TResult GetResultSync<TResult>(this Task<TResult> task)
	{
		if (task == null)
		{
			throw new ArgumentNullException(StringResolver.ResolveString(-1973200744));
		}
		return task.GetAwaiter().GetResult();
	}

	public static TResult GetResultSync<TResult>(this Task<TResult> task, CancellationToken cancellationToken)
	{
		if (task == null)
		{
			throw new ArgumentNullException(StringResolver.ResolveString(-1973200721));
		}
		try
		{
			task.Wait(cancellationToken);
			return task.Result;
		}
		catch (AggregateException ex)
		{
			throw ExceptionUnwrapper.Rethrow(ex.InnerException);
		}
	}

	/// <summary>
	/// Waits for completion and swallows any fault or task cancellation.
	/// </summary>
	public static void WaitQuietly(this Task task)
	{
		if (task == null)
		{
			throw new ArgumentNullException(StringResolver.ResolveString(-1973200718));
		}
		try
		{
			task.Wait();
		}
		catch (AggregateException)
		{
		}
	}

	public static void WaitQuietly(this Task task, CancellationToken cancellationToken)
	{
		if (task == null)
		{
			throw new ArgumentNullException(StringResolver.ResolveString(-1973200711));
		}
		try
		{
			task.Wait(cancellationToken);
		}
		catch (AggregateException)
		{
			// A fault is swallowed unless the token was cancelled, in which case cancellation is
			// raised.
			cancellationToken.ThrowIfCancellationRequested();
		}
	}
}
