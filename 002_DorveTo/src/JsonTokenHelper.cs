using Newtonsoft.Json;

/// <summary>
/// Kinds of JSON tokens.
/// </summary>
internal static class JsonTokenHelper
{
    /// <summary>
    /// True for a token that is a whole value by itself, not an object, array or property name.
    /// </summary>
    public static bool IsPrimitiveToken(JsonToken token)
    {
        switch (token)
        {
            case JsonToken.Integer:
            case JsonToken.Float:
            case JsonToken.String:
            case JsonToken.Boolean:
            case JsonToken.Null:
            case JsonToken.Undefined:
            case JsonToken.Date:
            case JsonToken.Bytes:
                return true;
            default:
                return false;
        }
    }
}
