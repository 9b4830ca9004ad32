/// <summary>
/// Awaitable playback control: stop, pause and resume, seeking to a double position with a resume
/// flag, volume, looping, and waiting on a frame count.
/// </summary>
interface IPlaybackController {
    System.Threading.Tasks.Task WaitForFramesAsync(int frameCount);
    System.Threading.Tasks.Task StopAsync();
    System.Threading.Tasks.Task PauseAsync();
    System.Threading.Tasks.Task SeekAsync(double position, bool resume);
    System.Threading.Tasks.Task SetVolumeAsync(double volume);
    System.Threading.Tasks.Task SetLoopAsync(bool loop);
    System.Threading.Tasks.Task ResumeAsync();
}
