/// <summary>
/// Subclasses return a string for a range of a char buffer.
/// </summary>
internal abstract class TextDecoder {
    public abstract string Lookup(char[] buffer, int start, int length);
}
