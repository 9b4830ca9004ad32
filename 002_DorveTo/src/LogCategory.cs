/// <summary>
/// The area a step-runner entry belongs to.
/// </summary>
internal enum LogCategory
{
    General,
    Storage
}
