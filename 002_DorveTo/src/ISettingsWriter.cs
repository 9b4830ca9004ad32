/// <summary>
/// Writes a named header, entries with a location, item lists, frames, and symbols with an optional
/// index.
/// </summary>
internal interface ISettingsWriter {
    void WriteHeader(string name);
    void WriteEntry(string name, string value, Vector32 location);
    void WriteItem(string name, ItemList items);
    void WriteFrames(string name, ReadOnlyFrameList frames);
    void WriteSymbol(string name, System.Nullable<int> index, Surface2 surface);
}
