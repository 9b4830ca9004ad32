/// <summary>
/// Holds a primary and a secondary email, each kept in its own AppCredentials object and read or
/// written through its GetText and SetText; the Email property and the secondary get/set methods
/// work the same way.
/// </summary>
internal sealed class ContactInfo
{
    //fields
    private AppCredentials emailCredential;
    private AppCredentials secondaryEmailCredential;

    //properties
    public string Email
    {
        get
        {
            var email = this.emailCredential.GetText();
            return email;
        }
        set
        {
            this.emailCredential.SetText(value);
        }
    }

    //method
    public string GetSecondaryEmail()
    {
        var secondaryEmail = this.secondaryEmailCredential.GetText();
        return secondaryEmail;
    }

    public void SetSecondaryEmail(string secondaryEmail)
    {
        this.secondaryEmailCredential.SetText(secondaryEmail);
    }
}
