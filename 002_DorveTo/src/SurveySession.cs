/*
 * A plain mutable holder of one session's descriptive data, with a get/set pair per field and no
 * validation. The constructor gives each instance a fresh Guid, an empty ImportSession list and
 * the inactive state; the creation time comes from the caller and has no setter.
 */
using System;
using System.Collections.Generic;

internal sealed class SurveySession
{
Guid channelGuid;

ElementInfo eu;
string product;
System.Globalization.CultureInfo language;
System.OperatingSystem osVersion;
string applicationPath;
string healthCheckPath;
(int width, int height) resolution;
int osBits;
/// <summary>
/// Readonly: it is fixed in the constructor, and GetCreatedUtc is its only accessor.
/// </summary>
readonly DateTime creationTime;
DateTime lastActionTime;
bool emergencyStop;
readonly ICollection<ImportSession> connectedProcesses;
bool operationInProgress;


/// <summary>
/// The creation time takes the caller's timestamp while the update time uses DateTime.UtcNow, so
/// the two can differ and need not share a DateTimeKind.
/// </summary>
public SurveySession(DateTime timestamp)
{
SetSessionId(Guid.NewGuid());
this.connectedProcesses = new List<ImportSession>();
this.creationTime = timestamp;
SetUpdatedUtc(DateTime.UtcNow);
SetIsActive(false);
}


public Guid GetSessionId()
{
return this.channelGuid;
}


public void SetSessionId(Guid value)
{
this.channelGuid = value;
}


public ElementInfo GetTarget()
{
return this.eu;
}


public void SetTarget(ElementInfo value)
{
this.eu = value;
}


public string GetLabel()
{
return this.product;
}


public void SetLabel(string value)
{
this.product = value;
}


public System.Globalization.CultureInfo GetCulture()
{
return this.language;
}


public void SetCulture(System.Globalization.CultureInfo value)
{
this.language = value;
}


public System.OperatingSystem GetHostOs()
{
return this.osVersion;
}


public void SetHostOs(System.OperatingSystem value)
{
this.osVersion = value;
}


public string GetStamp()
{
return this.applicationPath;
}


public void SetStamp(string value)
{
this.applicationPath = value;
}


public string GetOwner()
{
return this.healthCheckPath;
}


public void SetOwner(string value)
{
this.healthCheckPath = value;
}


public (int width, int height) GetExtent()
{
return this.resolution;
}


public void SetExtent((int width, int height) value)
{
this.resolution = value;
}


public int GetRevision()
{
return this.osBits;
}


public void SetRevision(int value)
{
this.osBits = value;
}


public DateTime GetCreatedUtc()
{
return this.creationTime;
}


public DateTime GetUpdatedUtc()
{
return this.lastActionTime;
}


public void SetUpdatedUtc(DateTime value)
{
this.lastActionTime = value;
}


public bool GetIsActive()
{
return this.emergencyStop;
}


public void SetIsActive(bool value)
{
this.emergencyStop = value;
}


/// <summary>
/// Returns the list itself, so callers add or remove ImportSession entries in place; the field is
/// readonly and never replaced.
/// </summary>
public ICollection<ImportSession> GetNotes()
{
return this.connectedProcesses;
}
public bool GetIsLocked()
{
return this.operationInProgress;
}


public void SetIsLocked(bool value)
{
this.operationInProgress = value;
}
}
