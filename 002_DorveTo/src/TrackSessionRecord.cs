/*
 * A serializable holder for one app track session's state. Each field sits behind a get/set
 * property that does no checks and makes no copies.
 */
using System;
using System.Collections.Generic;

[Serializable]
internal sealed class TrackSessionRecord
{
	private Guid appTrackSessionId;

	/// <summary>
	/// The setter does not check DateTime.Kind.
	/// </summary>
	private DateTime endDateUtc;

	private bool isClosed;

	private TrackSession syncedLicenseTrackSession;

	/// <summary>
	/// Null until set. The property hands out the stored list itself, so callers share one
	/// instance.
	/// </summary>
	private List<TrackSession> licenseTrackSessions;
	public Guid AppTrackSessionId
	{
		get
		{
			return this.appTrackSessionId;
		}
		set
		{
			this.appTrackSessionId = value;
		}
	}

	public DateTime EndDateUtc
	{
		get
		{
			return this.endDateUtc;
		}
		set
		{
			this.endDateUtc = value;
		}
	}

	public bool IsClosed
	{
		get
		{
			return this.isClosed;
		}
		set
		{
			this.isClosed = value;
		}
	}

	public TrackSession SyncedLicenseTrackSession
	{
		get
		{
			return this.syncedLicenseTrackSession;
		}
		set
		{
			this.syncedLicenseTrackSession = value;
		}
	}

	public List<TrackSession> LicenseTrackSessions
	{
		get
		{
			return this.licenseTrackSessions;
		}
		set
		{
			this.licenseTrackSessions = value;
		}
	}
}
