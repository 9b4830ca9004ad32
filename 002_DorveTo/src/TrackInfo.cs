using System;
using System.Collections.Generic;

/// <summary>
/// Binary serialization stores the private fields by name, so renaming them breaks reading stored
/// data.
/// </summary>
[Serializable]
internal sealed class TrackInfo
{
    private Guid id;
    private List<LabelledValue> trackMetaData;

    public Guid Id
    {
        get { return id; }
        set { id = value; }
    }

    public List<LabelledValue> TrackMetaData
    {
        get { return trackMetaData; }
        // May be null; nothing here creates the list.
        set { trackMetaData = value; }
    }
}
