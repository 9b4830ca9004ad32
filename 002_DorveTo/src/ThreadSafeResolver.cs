using System;

/// <summary>
/// Reads points from one shared reader, taken once from the primary provider, with all reads
/// serialized by a single lock.
/// </summary>
internal static class ThreadSafeResolver {
	private static readonly IReader reader = ServiceLocator.GetPrimaryProvider().GetReader();
	private static readonly object syncRoot = new object();
	public static FlagSet Resolve() {
		FlagSet result = default;
		lock (syncRoot) {
			result = reader.GetPoint();
		}
		return result;
	}
	public static FlagSet Resolve(int index) {
		FlagSet result = default;
		if (index < 0) {
			// A negative index is rejected before the lock is taken.
			throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973079096));
		}
		lock (syncRoot) {
			result = reader.GetPoint(index);
		}
		return result;
	}
}
