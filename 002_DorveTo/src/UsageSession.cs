/*
 * A serializable record of one usage session: its id, device, product version, culture, operating
 * system and runtime strings, user name, screen metrics, UTC start and end times, a closed flag
 * and a list of per-license track sessions. Each property is a plain get and set over its own
 * field with no checks. A session therefore holds whatever callers assign, including nulls and
 * times of any DateTimeKind.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Field serialization stores the private field names, so renaming a field changes the stored shape
/// that older data expects.
/// </summary>
[Serializable]
internal sealed class UsageSession
{
    private Guid id;
    private DeviceInfo3 device;
    private string productVersion;
    private string appCultureLanguageCode;
    private string operatingSystem;
    private string dotNetVersion;
    private string windowsUserName;
    private string screenResolution;
    private int dpiScale;
    private DateTime startDateUtc;
    private DateTime endDateUtc;
    private bool isClosed;
    /// <summary>
    /// Null until assigned; the getter returns the list itself, so callers share and change the
    /// same instance.
    /// </summary>
    private List<TrackSession> licenseTrackSessions;

    public Guid Id
    {
        get { return id; }
        set { id = value; }
    }

    public DeviceInfo3 Device
    {
        get { return device; }
        set { device = value; }
    }

    public string ProductVersion
    {
        get { return productVersion; }
        set { productVersion = value; }
    }

    public string AppCultureLanguageCode
    {
        get { return appCultureLanguageCode; }
        set { appCultureLanguageCode = value; }
    }

    public string OperatingSystem
    {
        get { return operatingSystem; }
        set { operatingSystem = value; }
    }

    public string DotNetVersion
    {
        get { return dotNetVersion; }
        set { dotNetVersion = value; }
    }

    public string WindowsUserName
    {
        get { return windowsUserName; }
        set { windowsUserName = value; }
    }

    public string ScreenResolution
    {
        get { return screenResolution; }
        set { screenResolution = value; }
    }

    public int DpiScale
    {
        get { return dpiScale; }
        set { dpiScale = value; }
    }

    public DateTime StartDateUtc
    {
        get { return startDateUtc; }
        set { startDateUtc = value; }
    }

    public DateTime EndDateUtc
    {
        get { return endDateUtc; }
        set { endDateUtc = value; }
    }

    public bool IsClosed
    {
        get { return isClosed; }
        set { isClosed = value; }
    }

    public List<TrackSession> LicenseTrackSessions
    {
        get { return licenseTrackSessions; }
        set { licenseTrackSessions = value; }
    }
}
