/*
 * Mutable holder for one proxy session's tier, title, reference, active flag, expiry and owner.
 * Each value is read and written through a get/set pair with no checks.
 */
using System;

internal sealed class ProxySessionState {
    /// <summary>
    /// Nullable, so an unset tier can be told apart from any real tier value.
    /// </summary>
    private SubscriptionTier? status;
    private string title;
    private string reference;
    private bool isActive;
    /// <summary>
    /// Null means no expiry has been recorded; the DateTime kind is kept exactly as given.
    /// </summary>
    private DateTime? expiresAt;
    private LogCategory2 owner;

    public SubscriptionTier? GetStatus() {
        return status;
    }
    public void SetStatus(SubscriptionTier? value) {
        status = value;
    }
    public string GetTitle() {
        return title;
    }
    public void SetTitle(string value) {
        title = value;
    }
    public string GetReference() {
        return reference;
    }
    public void SetReference(string value) {
        reference = value;
    }
    public bool GetIsActive() {
        return isActive;
    }
    public void SetIsActive(bool value) {
        isActive = value;
    }
    public DateTime? GetExpiresAt() {
        return expiresAt;
    }
    public void SetExpiresAt(DateTime? value) {
        expiresAt = value;
    }
    public LogCategory2 GetOwner() {
        return owner;
    }
    public void SetOwner(LogCategory2 value) {
        owner = value;
    }
}
