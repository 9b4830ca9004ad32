using System;
using System.Collections.Generic;

/// <summary>
/// Model object of device code response.
/// </summary>
[ModelMarker]
[Flag(Enabled = true)]
internal sealed class DeviceCodeResponse : ErrorResponse
{
    /// <summary>
    /// To be shown the code for user.
    /// </summary>
    private string _userCode;

    /// <summary>
    /// For getting token.
    /// </summary>
    private string _deviceCode;

    /// <summary>
    /// Verification url.
    /// </summary>
    private string _verificationUrl;

    /// <summary>
    /// Verification uri.
    /// </summary>
    private string _verificationUri;

    /// <summary>
    /// Seconds the device code expired in.
    /// </summary>
    private long _expiresIn;

    /// <summary>
    /// Polling interval.
    /// </summary>
    private long _interval;

    /// <summary>
    /// Message to be shown to the user.
    /// </summary>
    private string _message;

    /// <summary>
    /// Ditto.
    /// </summary>
    [Configuration(Label = "user_code")]
    public string UserCode
    {
        // The Configuration labels match the snake_case keys of the device code response.
        get { return this._userCode; }
        internal set { this._userCode = value; }
    }

    /// <summary>
    /// Ditto.
    /// </summary>
    [Configuration(Label = "device_code")]
    public string DeviceCode
    {
        get { return this._deviceCode; }
        internal set { this._deviceCode = value; }
    }

    /// <summary>
    /// Ditto.
    /// </summary>
    [Configuration(Label = "verification_url")]
    public string VerificationUrl
    {
        get { return this._verificationUrl; }
        internal set { this._verificationUrl = value; }
    }

    /// <summary>
    /// Ditto.
    /// </summary>
    [Configuration(Label = "verification_uri")]
    public string VerificationUri
    {
        get { return this._verificationUri; }
        internal set { this._verificationUri = value; }
    }

    /// <summary>
    /// Ditto.
    /// </summary>
    [Configuration(Label = "expires_in")]
    public long ExpiresIn
    {
        // Holds seconds relative to when the response was received, not an absolute time.
        get { return this._expiresIn; }
        internal set { this._expiresIn = value; }
    }

    /// <summary>
    /// Ditto.
    /// </summary>
    [Configuration(Label = "interval")]
    public long Interval
    {
        get { return this._interval; }
        internal set { this._interval = value; }
    }

    /// <summary>
    /// Ditto.
    /// </summary>
    [Configuration(Label = "message")]
    public string Message
    {
        get { return this._message; }
        internal set { this._message = value; }
    }

    /// <summary>
    /// Constructs new status object from this response.
    /// </summary>
    /// <param name="method">The authentication method.</param>
    /// <param name="scopes">The scopes.</param>
    /// <returns>The new status.</returns>
    public ErrorReport BuildResult(string method, ISet<string> scopes)
    {
        // Prefers verification_uri and falls back to verification_url when the uri is null, empty
        // or whitespace.
        string url = string.IsNullOrWhiteSpace(this.VerificationUri) ? this.VerificationUrl : this.VerificationUri;
        // Expiry becomes an absolute UTC time counted from this call, so ExpiresIn 900 gives
        // UtcNow plus 15 minutes. Building the result late shifts the deadline later than the
        // server's.
        return new ErrorReport(
            this.UserCode,
            this.DeviceCode,
            url,
            DateTime.UtcNow.AddSeconds(this.ExpiresIn),
            this.Interval,
            this.Message,
            method,
            scopes);
    }
}
