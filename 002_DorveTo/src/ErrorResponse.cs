/// <summary>
/// Holds an error payload whose properties are bound through Configuration labels to snake_case
/// keys such as error_description and correlation_id. Every field is a string except ErrorCodes,
/// which is a string array.
/// </summary>
[ModelMarker]
[Flag(Enabled = true)]
internal class ErrorResponse
{
    [Configuration(Label = "error")]
    public string Error { get; set; }

    [Configuration(Label = "suberror")]
    public string SubError { get; set; }

    [Configuration(Label = "error_description")]
    public string ErrorDescription { get; set; }

    [Configuration(Label = "error_codes")]
    public string[] ErrorCodes { get; set; }

    [Configuration(Label = "correlation_id")]
    public string CorrelationId { get; set; }

    [Configuration(Label = "claims")]
    public string Claims { get; set; }
}
