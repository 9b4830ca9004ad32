/*
 * Builds a new MsalUiRequiredException from an existing one by copying its error details, status
 * code, claims, correlation id, response body and headers, and keeps the source instance for
 * GetOriginal.
 */
using Microsoft.Identity.Client;

/// <summary>
/// Copies an exception that requires user interaction and keeps the original
/// </summary>
public sealed class WrappedUiRequiredException : MsalUiRequiredException
{
    /// <summary>
    /// Holds the exception this copy was made from.
    /// </summary>
    private readonly MsalUiRequiredException _original;

    public WrappedUiRequiredException(MsalUiRequiredException original)
        : base(original.ErrorCode, original.Message, original.InnerException, original.Classification)
    {
        SetErrorDetails(original.GetErrorDetails());
        SetStatusCode(original.StatusCode);
        SetClaims(original.Claims);
        CorrelationId = original.CorrelationId;
        ResponseBody = original.ResponseBody;
        Headers = original.Headers;
        _original = original;
    }

    public MsalUiRequiredException GetOriginal()
    {
        return _original;
    }
}
