/*
 * Stores a SecureString. GetPassword hands back the same stored instance, not a copy, and
 * ApplyChange does nothing.
 */
using System.Security;

internal sealed class PasswordHolder : ObservableBase, ReportBase
{
    private SecureString password;

    public SecureString GetPassword()
    {
        SecureString result = this.password;
        return result;
    }

    public void SetPassword(SecureString password)
    {
        this.password = password;
    }

    public void ApplyChange(ILogger2 logger)
    {
    }
}
