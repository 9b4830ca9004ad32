/// <summary>
/// Public, read-only contract through which an item exposes its texts, state flags, a string
/// property map, related objects and a certificate. Every member is a parameterless getter, and
/// none of them takes a value to change the item.
/// </summary>
public interface IDisplayItem {
    string GetName();
    bool IsExpanded();
    IHttpClientProvider GetOwner();
    App.Views.LogLevel GetState();
    bool IsSelectable();
    string GetSubtitle();
    string GetTooltip();
    ChangeNotifier2 GetMetadata();
    System.Collections.Generic.IDictionary<string, string> GetProperties();
    bool IsHidden();
    string GetPath();
    string GetDescription();
    IShellContext GetLayout();
    bool IsReadOnly();
    System.Collections.Generic.IEnumerable<string> GetTags();
    bool IsDirty();
    string GetKey();
    System.Security.Cryptography.X509Certificates.X509Certificate2 GetCertificate();
    /// <summary>
    /// Returns a factory delegate instead of an object, so nothing is created until the caller
    /// invokes it.
    /// </summary>
    System.Func<object> GetFactory();
}
