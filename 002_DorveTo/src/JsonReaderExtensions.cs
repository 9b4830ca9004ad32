using Newtonsoft.Json;

/// <summary>
/// Steps of a JSON reader that the converters take.
/// </summary>
internal static class JsonReaderExtensions
{
    /// <summary>
    /// Reads the next token; the input ending here is an error.
    /// </summary>
    public static void ReadAndAssert(this JsonReader reader)
    {
        if (!reader.Read())
        {
            throw ApiException.Create(reader, "Unexpected end when reading JSON.");
        }
    }

    /// <summary>
    /// Moves past comments, and off a fresh reader's empty start, to a token of content. False when
    /// the input ends first.
    /// </summary>
    public static bool MoveToContent(this JsonReader reader)
    {
        JsonToken token = reader.TokenType;
        while (token == JsonToken.None || token == JsonToken.Comment)
        {
            if (!reader.Read())
            {
                return false;
            }
            token = reader.TokenType;
        }
        return true;
    }
}
