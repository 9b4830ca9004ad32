/*
 * Encodes sync state as one progress value: 0 means online only, 1 means synced, and anything
 * strictly between means syncing.
 */
namespace DorveTo.Core.Common.Domain.Storage
{
	public struct SyncStatus
	{
		/// <summary>
		/// A default SyncStatus has progress 0 and so reads as online only.
		/// </summary>
		private readonly double _progress;

		private SyncStatus(double progress)
		{
			_progress = progress;
		}

		public static SyncStatus Synced => new SyncStatus(1);
		public static SyncStatus OnlineOnly => new SyncStatus(0);

		public bool IsSynced => Progress == 1;
		public bool IsSyncing => Progress > 0 && Progress < 1;
		public bool IsOnlineOnly => Progress == 0;

		public readonly double Progress => _progress;

		/// <summary>
		/// The argument is not checked: Syncing(0) equals OnlineOnly, and a value outside 0 to 1
		/// matches none of the three flags.
		/// </summary>
		public static SyncStatus Syncing(double progress)
		{
			return new SyncStatus(progress);
		}
	}
}
