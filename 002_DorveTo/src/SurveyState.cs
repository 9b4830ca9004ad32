/*
 * Serializable, mutable holder for a list of member records, an access permission, active, locked
 * and hidden flags, and a title. Each value is read and written through a plain get/set pair, and
 * no setter checks its value.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Storage;

[Serializable]
internal sealed class SurveyState
{
    /// <summary>
    /// SetItems stores the given reference as is. Null is accepted, and GetItems then returns null.
    /// </summary>
    private IReadOnlyList<MemberRecord> items;
    private AccessPermission permission;
    /// <summary>
    /// The three flags start false and the title starts null until their setters run.
    /// </summary>
    private bool isActive = false;
    private bool isLocked = false;
    private bool isHidden = false;
    private string title = null;

    public IReadOnlyList<MemberRecord> GetItems() => items;
    public void SetItems(IReadOnlyList<MemberRecord> value) => items = value;
    public AccessPermission GetPermission() => permission;
    public void SetPermission(AccessPermission value) => permission = value;
    public bool GetIsActive() => isActive;
    public void SetIsActive(bool value) => isActive = value;
    public bool GetIsLocked() => isLocked;
    public void SetIsLocked(bool value) => isLocked = value;
    public bool GetIsHidden() => isHidden;
    public void SetIsHidden(bool value) => isHidden = value;
    public string GetTitle() => title;
    public void SetTitle(string value) => title = value;
}
