using System;

/// <summary>
/// Reads the point records of one point-cloud file in order. ReadPoint returns null once every
/// record has been read; ResetReader starts again from the first record.
/// </summary>
internal interface IDataReader : IDisposable
{
    /// <summary>
    /// The number of point records the file's header announces.
    /// </summary>
    long GetRecordId();

    bool HasZ();

    /// <summary>
    /// The text that names the software or system the file came from; null when the file has none.
    /// </summary>
    string GetRecordSource();

    CloudPoint ReadPoint();

    void ResetReader();
}
