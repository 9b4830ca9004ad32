/*
 * Adds RunAsync overloads that start work through a given TaskFactory with Task.Run-like
 * behaviour. Each overload keeps the factory's cancellation token and creation options, adds
 * DenyChildAttach, and falls back to TaskScheduler.Default when the factory has no scheduler. Null
 * arguments throw ArgumentNullException before anything is scheduled.
 */
using System;
using System.Threading.Tasks;

internal static class TaskFactoryExtensions
{
	public static Task RunAsync(this TaskFactory factory, Action action)
	{
		if (factory == null)
			throw new ArgumentNullException(nameof(factory));
		if (action == null)
			throw new ArgumentNullException(nameof(action));

		// DenyChildAttach stops tasks started inside the action from attaching as children, so
		// completion does not wait for them.
		return factory.StartNew(action, factory.CancellationToken, factory.CreationOptions | TaskCreationOptions.DenyChildAttach, factory.Scheduler ?? TaskScheduler.Default);
	}

	public static Task<TResult> RunAsync<TResult>(this TaskFactory factory, Func<TResult> function)
	{
		if (factory == null)
			throw new ArgumentNullException(nameof(factory));
		if (function == null)
			throw new ArgumentNullException(nameof(function));

		return factory.StartNew(function, factory.CancellationToken, factory.CreationOptions | TaskCreationOptions.DenyChildAttach, factory.Scheduler ?? TaskScheduler.Default);
	}

	public static Task RunAsync(this TaskFactory factory, Func<Task> function)
	{
		if (factory == null)
			throw new ArgumentNullException(nameof(factory));
		if (function == null)
			throw new ArgumentNullException(nameof(function));

		// Without Unwrap, the result would be a Task<Task> that completes when the delegate
		// returns its task, not when that task finishes.
		return factory.StartNew(function, factory.CancellationToken, factory.CreationOptions | TaskCreationOptions.DenyChildAttach, factory.Scheduler ?? TaskScheduler.Default).Unwrap();
	}

	public static Task<TResult> RunAsync<TResult>(this TaskFactory factory, Func<Task<TResult>> function)
	{
		if (factory == null)
			throw new ArgumentNullException(nameof(factory));
		if (function == null)
			throw new ArgumentNullException(nameof(function));

		return factory.StartNew(function, factory.CancellationToken, factory.CreationOptions | TaskCreationOptions.DenyChildAttach, factory.Scheduler ?? TaskScheduler.Default).Unwrap();
	}
}
