/*
 * Wraps a Uri so that two values compare equal when they name the same origin: scheme and host
 * match case-insensitively and ports are equal. Path, query and fragment are ignored.
 */
using System;
using System.Collections.Generic;

internal struct UriIdentity : IEquatable<UriIdentity> {
  #region Dependency Field
  private readonly System.Uri Data;
  #endregion
  public UriIdentity(System.Uri data) {
    this.Data = data;
  }
  public bool Equals(UriIdentity other) {
    if (!string.Equals(this.Data.Host, other.Data.Host, StringComparison.OrdinalIgnoreCase)) return false;
    if (!string.Equals(this.Data.Scheme, other.Data.Scheme, StringComparison.OrdinalIgnoreCase)) return false;
    // Uri.Port reports the scheme's default port when none is written, so an http URI without a
    // port and one with port 80 compare equal.
    return Data.Port == other.Data.Port;
  }
  public override bool Equals(object obj) {
    if (obj is UriIdentity) {
      var other = (UriIdentity) obj;
      return this.Equals(other);
    }
    return false;
  }
  /// <summary>
  /// Combines scheme, host and port with a multiply-and-add hash; unchecked lets the products wrap
  /// on overflow instead of throwing.
  /// </summary>
  public override int GetHashCode() {
    unchecked {
      var val = -1793347351;
      val = val * -1521134295 + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(this.Data.Scheme);
      val = val * -1521134295 + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(this.Data.Host);
      val = val * -1521134295 + global::System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(this.Data.Port);
      return val;
    }
  }
  public static bool operator ==(UriIdentity left, UriIdentity right) {
    return left.Equals(right);
  }
  public static bool operator !=(UriIdentity left, UriIdentity right) {
    return !left.Equals(right);
  }
}
