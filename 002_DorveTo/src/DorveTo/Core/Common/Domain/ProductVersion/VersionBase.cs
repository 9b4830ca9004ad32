/*
 * Three-part version value wrapping System.Version with its revision fixed at 0. Every constructor
 * ends in a Version holding major, minor and build only. Text is parsed first, and the Json.NET
 * constructor clamps missing parts to 0. Only the private Version property is serialized, and
 * equality, ordering and hashing all delegate to it.
 */
using System;
using Newtonsoft.Json;

namespace DorveTo.Core.Common.Domain.ProductVersion {
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    internal abstract class VersionBase : IEquatable<VersionBase> {
        private readonly Version _version;
        public VersionBase(int major, int minor, int fix) {
            _version = new Version(major, minor, fix, default);
        }

        protected VersionBase(string versionText) : this(ConvertTextToVersion(versionText)) {
        }

        [JsonConstructor]
        public VersionBase(Version version) {
            // A Version parsed from "1.2" has Build -1, meaning undefined, so it becomes 1.2.0.
            // This keeps Fix at 0 or above and keeps -1 out of ToString.
            var major = version.Major > 0 ? version.Major : 0;
            var minor = version.Minor > 0 ? version.Minor : 0;
            var fix = version.Build > 0 ? version.Build : 0;
            _version = new Version(major, minor, fix, default);
        }

        public int Major => Version.Major;
        public int Minor => Version.Minor;
        public int Fix => Version.Build;
        
        [JsonProperty]
        private Version Version => _version;
        
        /// <summary>
        /// == and != use static object.Equals, so two nulls compare equal and null against a value
        /// does not. The ordering operators dereference both sides, so they need non-null operands.
        /// </summary>
        public static bool operator ==(VersionBase left, VersionBase right) => Equals(left, right);
        public static bool operator !=(VersionBase left, VersionBase right) => !Equals(left, right);
        public static bool operator <(VersionBase left, VersionBase right) => left.Version < right.Version;
        public static bool operator >(VersionBase left, VersionBase right) => left.Version > right.Version;
        public static bool operator <=(VersionBase left, VersionBase right) => left.Version <= right.Version;
        public static bool operator >=(VersionBase left, VersionBase right) => left.Version >= right.Version;
        
        public bool Equals(VersionBase other) {
            if (other is null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            return Version.Equals(other.Version);
        }

        public override bool Equals(object obj) {
            if (obj is null) {
                return false;
            }

            if (ReferenceEquals(this, obj)) {
                return true;
            }

            // Exact runtime type check: through this overload an AppVersion never equals a
            // ProjectVersion, even when both hold the same numbers.
            if (obj.GetType() != GetType()) {
                return false;
            }

            return Equals((VersionBase) obj);
        }

        public override int GetHashCode() => Version.GetHashCode();

        public override string ToString() =>
            $"{Version.Major}.{Version.Minor}.{Version.Build}";
        
        /// <summary>
        /// Joins the parts with no separator, so 2.5.1 gives "251".
        /// </summary>
        public string ToDotlessString() =>
            $"{Version.Major}{Version.Minor}{Version.Build}";

        /// <summary>
        /// Null or empty text gives 0.0.0. Any other text goes to Version(string), which throws on
        /// malformed input such as "abc" or a lone "3".
        /// </summary>
        private static Version ConvertTextToVersion(string versionText) =>
            !string.IsNullOrEmpty(versionText)
                ? new Version(versionText)
                : new Version(0, 0, 0, default);
    }
}
