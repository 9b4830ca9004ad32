/// <summary>
/// Where a work queue's worker stands: idle until it is started, then running, then draining
/// what is left once it is asked to stop.
/// </summary>
internal enum WorkerState
{
    Idle,
    Running,
    Draining
}
