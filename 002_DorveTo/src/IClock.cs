using System;

/// <summary>
/// The current time in UTC (SystemClock reads the system's).
/// </summary>
internal interface IClock
{
    DateTime GetUtcNow();
}
