/*
 * Application version built on VersionBase from three numbers or a dotted text. Idle returns a
 * fresh 0.0.0 instance on every access.
 */
namespace DorveTo.Core.Common.Domain.ProductVersion {
    internal partial class AppVersion : VersionBase {
        public AppVersion(int major, int minor, int fix) : base(major, minor, fix) {
        }

        /// <summary>
        /// An empty text gives 0.0.0.
        /// </summary>
        public AppVersion(string versionText) : base(versionText) {
        }

        public static AppVersion Idle => new AppVersion(0, 0, 0);
    }
}
