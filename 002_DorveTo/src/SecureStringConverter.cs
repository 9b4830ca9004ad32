using System.Security;

/// <summary>
/// Converts secure strings.
/// </summary>
internal static class SecureStringConverter
{
    /// <summary>
    /// Converts a secure string to plain text.
    /// </summary>
    /// <param name="value">
    /// The secure string.
    /// </param>
    /// <returns>
    /// The plain text.
    /// </returns>
    public static string ToPlainText(SecureString value)
    {
        var arguments = new object[] { value };
        return (string)ResourceLoader.CreateReader().ufa(ResourceLoader.GetResourceStream(), "", arguments);
    }
}
