/// <summary>
/// Work that another process can pause and resume.
/// </summary>
internal interface IPausable
{
    void Pause();

    void Resume();
}
