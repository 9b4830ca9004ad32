/*
 * Serializable state holding a synced session record and a session list.
 */
using System;
using System.Collections.Generic;

[Serializable]
internal sealed class AppTrackState
{
    public TrackSessionRecord SyncedAppTrackSession { get; set; }
    public List<UsageSession> AppTrackSessions { get; set; }
}
