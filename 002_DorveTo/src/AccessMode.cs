/*
 * Wraps one hat direction and reads four separate access flags from its parts: any up direction
 * means basic access, any down direction extended, any left restricted and any right admin.
 * Diagonals therefore set two flags, and a direction outside the eight listed sets none. Equality
 * and hashing depend only on the wrapped direction.
 */
using System;

internal struct
AccessMode : IEquatable<AccessMode>
{
  private readonly HatDirection
  mode;

  internal
  AccessMode(HatDirection mode)
  {
    this.mode = mode;
  }

  public HatDirection
  GetMode() =>
  mode;

  public bool
  IsBasicAccess() =>
  GetMode() == HatDirection.Up
  || GetMode() == HatDirection.UpLeft
  || GetMode() == HatDirection.UpRight;

  public bool
  IsExtended() =>
  GetMode() == HatDirection.Down
  || GetMode() == HatDirection.DownLeft
  || GetMode() == HatDirection.DownRight;

  public bool
  IsRestricted() =>
  GetMode() == HatDirection.Left
  || GetMode() == HatDirection.UpLeft
  || GetMode() == HatDirection.DownLeft;

  public bool
  IsAdmin() =>
  GetMode() == HatDirection.Right
  || GetMode() == HatDirection.UpRight
  || GetMode() == HatDirection.DownRight;

  public override string
  ToString()
  {
    // Each of the four format arguments is its flag's resolved text or an empty string, so UpLeft
    // fills only the basic and restricted slots.
    return
    string.Format(
      StringResolver.ResolveString(-1973079618),
      IsBasicAccess() ? StringResolver.ResolveString(-1973079735) : string.Empty,
      IsRestricted() ? StringResolver.ResolveString(-1973204441) : string.Empty,
      IsExtended() ? StringResolver.ResolveString(-1973336706) : string.Empty,
      IsAdmin() ? StringResolver.ResolveString(-1973368289) : string.Empty);
  }

  public override int
  GetHashCode() =>
  GetMode().GetHashCode();

  public override bool
  Equals(object obj) =>
  obj is AccessMode other
  && Equals(other);

  public bool
  Equals(AccessMode other) =>
  GetMode() == other.GetMode();
}
