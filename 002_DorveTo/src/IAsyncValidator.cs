/// <summary>
/// Asynchronously checks a string against an integer option, yielding a boolean.
/// </summary>
internal interface IAsyncValidator {
    System.Threading.Tasks.Task<bool> ValidateAsync(string value, int option);
}
