/*
 * Caches one already-completed task holding default(T0) and one already-canceled task per type
 * argument, and returns those same instances on every call.
 */
using System.Threading;
using System.Threading.Tasks;

internal static class CompletedTasks<T0>
{
	private static readonly Task<T0> completedTask = Task.FromResult(default(T0));

	private static readonly Task<T0> canceledTask = Task.FromCanceled<T0>(new CancellationToken(canceled: true));

	public static Task<T0> GetCompleted()
	{
		return completedTask;
	}

	public static Task<T0> GetCanceled()
	{
		return canceledTask;
	}
}
