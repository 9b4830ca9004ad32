/*
 * Builds two endpoint URIs from resolved strings when an instance is created, and loads a shared
 * AppCredentials value once in the static constructor through the resource reader.
 */
using System;

internal sealed class EndpointConfig
{
    private static readonly AppCredentials credentials;
    private readonly Uri primaryEndpoint = new Uri(StringResolver.ResolveString(-1973043064));
    private readonly Uri secondaryEndpoint = new Uri(StringResolver.ResolveString(-1973043021));

    static EndpointConfig()
    {
        LoadCredentials(ref credentials);
    }

    private static void LoadCredentials(ref AppCredentials value)
    {
        var args = new object[] { value };
        var reader = ResourceLoader.CreateReader();
        var stream = ResourceLoader.GetResourceStream();
        try
        {
            // The credentials travel in an object array so the reader can replace the value inside
            // it.
            reader.tye(stream, "", args);
        }
        finally
        {
            // This runs in finally, so the field receives whatever args[0] holds even when the
            // reader call throws.
            value = (AppCredentials)args[0];
        }
    }
}
