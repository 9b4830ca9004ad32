using System;
using Microsoft.Identity.Client;

/// <summary>
/// Builds the service exception that a failed sign-in result turns into.
/// </summary>
internal static class ErrorFactory
{
    /// <summary>
    /// The service exception with the result's error code, description and HTTP status, the
    /// original failure as its inner exception, and the request's correlation id.
    /// </summary>
    public static MsalServiceException CreateServiceException(Exception innerException, string errorCode, string errorMessage, int statusCode, string correlationId)
    {
        return new MsalServiceException(errorCode, errorMessage, statusCode, innerException)
        {
            CorrelationId = correlationId
        };
    }
}
