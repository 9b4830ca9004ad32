namespace DorveTo.Vs.WPF.View.ProjectContent
{
    /// <summary>Where a drag of project items stands: not followed, pressed and followed, or started.</summary>
    internal enum DragStatus
    {
        NotTracking,
        TrackingMouse,
        DragInProgress
    }
}
