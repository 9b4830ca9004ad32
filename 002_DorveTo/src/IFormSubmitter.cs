/// <summary>
/// Sends a form made of six strings and reports the outcome as a bool.
/// </summary>
interface IFormSubmitter {
    System.Threading.Tasks.Task<bool> TrySubmitFormAsync(string name, string email, string company, string subject, string message, string attachment);
}
