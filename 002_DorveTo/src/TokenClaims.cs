using System;

/// <summary>
/// Holds token claims for issued-at, audience and nonce, each tagged with its claim name. The
/// issued-at time is fixed at construction.
/// </summary>
[ModelMarker]
[Flag(Enabled = true)]
internal sealed class TokenClaims {
	private Lazy<long> lazyIssuedAt;
	private long issuedAtValue;
	private string audienceValue;
	private string nonceValue;
	public TokenClaims(string audience, string nonce) {
		// Whole seconds since the Unix epoch, with fractions truncated by the cast.
		lazyIssuedAt = new Lazy<long>(() => (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds);
		Nonce = nonce;
		Audience = audience;
		// Reading Value here evaluates the lazy at once, so IssuedAt is the construction time.
		IssuedAt = lazyIssuedAt.Value;
	}
	[Configuration("iat")]
	public long IssuedAt
	{
		get {
			return issuedAtValue;
		}
		set {
			issuedAtValue = value;
		}
	}
	[Configuration("aud")]
	public string Audience
	{
		get {
			return audienceValue;
		}
		set {
			audienceValue = value;
		}
	}
	[Configuration("nonce")]
	public string Nonce
	{
		get {
			return nonceValue;
		}
		private set {
			nonceValue = value;
		}
	}
}
