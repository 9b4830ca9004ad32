/// <summary>
/// Places text or a two-dimensional string table on the clipboard with an append flag, or clears
/// it.
/// </summary>
internal interface IClipboardService
{
    void SetText(
        string text,
        bool append);
    void SetText(
        string[,] table,
        bool append);
    void Clear();
}
