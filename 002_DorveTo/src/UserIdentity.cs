/*
 * Carries a user id and a tenant id. ToDisplayString joins them with a dot using invariant
 * formatting, so "a" and "b" give "a.b".
 */
using System.Globalization;

[ModelMarker]
[Flag(Enabled = true)]
internal sealed class UserIdentity
{
  [Configuration(Label = "uid")]
  public string UserId { get; set; }

  [Configuration(Label = "utid")]
  public string TenantId { get; set; }

  public string ToDisplayString()
  {
    return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", this.UserId, this.TenantId);
  }
}
