/// <summary>
/// The stage of a sync that its step label names.
/// </summary>
internal enum StepKind
{
    Preparing,
    Uploading,
    Downloading,
    Verifying,
    Finished
}
