/*
 * Exception that carries a resource key alongside its message. The static Create overloads build
 * the final message through ErrorMessageBuilder, and the JsonWriter overload takes the key from
 * the writer's Path.
 */
using System;
using Newtonsoft.Json;

[Serializable]
internal sealed class ResourceException : ProcessingException2
{
    private readonly string resourceKey;

    public ResourceException(
        string message,
        string resourceKey,
        Exception innerException)
        : base(
            message,
            innerException)
    {
        this.resourceKey = resourceKey;
    }

    public string GetResourceKey()
    {
        return
            resourceKey;
    }

    /// <summary>
    /// Reads writer.Path at the time of the call, so the key reflects the position the writer has
    /// reached at that point.
    /// </summary>
    internal static ResourceException Create(
        JsonWriter writer,
        string message,
        Exception innerException)
    {
        var resourceKey = writer.Path;

        return
            Create(
                resourceKey,
                message,
                innerException);
    }

    internal static ResourceException Create(
        string resourceKey,
        string message,
        Exception innerException)
    {
        // The key goes into the message text and is also kept raw in the field, so GetResourceKey
        // returns it without parsing.
        message =
            ErrorMessageBuilder.Build(
                null,
                resourceKey,
                message);

        var result = new ResourceException(
            message,
            resourceKey,
            innerException);

        return result;
    }
}
