using System;
using System.Collections.Generic;

/// <summary>
/// Lease data for one usage session; marked serializable, so renaming or retyping a property can
/// change the stored or transmitted form.
/// </summary>
[Serializable]
internal sealed class TrackSession
{
    /// <summary>
    /// Gets or sets the id of this lease.
    /// </summary>
    public Guid Id
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the identifying information of the user.
    /// </summary>
    public UserAccount TrackIdentity
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the profile of this lease.
    /// </summary>
    public int? Profile
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the error code associated with the lease for desktop.
    /// </summary>
    public int? DesktopLeaseErrorCode
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets whether or not this lease is trial or regular.
    /// </summary>
    public bool? IsTrial
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the start date of this lease in UTC.
    /// </summary>
    public DateTime StartDateUtc
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the end date of this lease in UTC.
    /// </summary>
    public DateTime EndDateUtc
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets whether or not this lease has been closed.
    /// </summary>
    public bool IsClosed
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the track actions of this lease.
    /// </summary>
    public List<SurveyRecord> TrackActions
    {
        // May be null; no list is created by this class.
        get;
        set;
    }
}
