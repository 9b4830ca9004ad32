using System;

/// <summary>
/// The answer of a sign-in broker: the access token, or the error code, description, status and
/// exception of a failed request, and the request's correlation id.
/// </summary>
internal sealed class AuthResult2
{
    private string _correlationId;

    public string AccessToken { get; set; }

    public string ErrorCode { get; set; }

    public string ErrorDescription { get; set; }

    public int StatusCode { get; set; }

    public Exception Exception { get; set; }

    public string GetCorrelationId() => _correlationId;

    public void SetCorrelationId(string correlationId) => _correlationId = correlationId;
}
