/// <summary>
/// The kind of account a request signs in with; it picks the header a request sends and the
/// namespace its answer is read in.
/// </summary>
internal enum AuthMode
{
    Local,
    Dropbox,
    Extended
}
