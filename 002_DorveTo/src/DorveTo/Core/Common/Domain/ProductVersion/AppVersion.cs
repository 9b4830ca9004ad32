namespace DorveTo.Core.Common.Domain.ProductVersion {
    internal partial class AppVersion : VersionBase {
        /// <summary>
        /// Returns a new 0.0.0 instance on each call, so compare it with ==, not ReferenceEquals.
        /// </summary>
        public static AppVersion Idle => new AppVersion(0, 0, 0);
    }
}
