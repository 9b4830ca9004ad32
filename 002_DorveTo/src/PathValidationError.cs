/// <summary>
/// Why a profile path was refused: it is no usable path, or it crosses itself.
/// </summary>
internal enum PathValidationError
{
    InvalidPath,
    SelfIntersection
}
