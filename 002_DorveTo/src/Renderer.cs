/// <summary>
/// The cloud whose sign-in host an authority address is built on.
/// </summary>
internal enum Renderer
{
    Public,
    China,
    Germany,
    Government
}
