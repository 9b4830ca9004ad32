using System;

internal sealed class CriticalSectionFlag {
	private bool closed;
	private readonly object syncRoot = new object();
	public CriticalSectionFlag(bool open = true) {
		lock (syncRoot) {
			closed = !open;
		}
	}
	public bool IsOpen() {
		lock (syncRoot) {
			return !closed;
		}
	}
	public bool IsClosed() {
		lock (syncRoot) {
			return closed;
		}
	}
	/// <summary>
	/// Closes the flag now and reopens it on Dispose, so a using block keeps it closed only for its
	/// own scope.
	/// </summary>
	public IDisposable CloseScope() {
		return new ScopeGuard(this);
	}
	public void Close() {
		lock (syncRoot) {
			closed = true;
		}
	}
	public void Open() {
		lock (syncRoot) {
			closed = false;
		}
	}
	private sealed class ScopeGuard : IDisposable {
		private readonly CriticalSectionFlag owner;
		public ScopeGuard(CriticalSectionFlag flag) {
			flag.Close();
			owner = flag;
		}
		public void Dispose() {
			owner.Open();
		}
	}
}
