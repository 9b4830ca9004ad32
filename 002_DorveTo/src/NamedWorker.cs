using System;
using System.Threading.Tasks;

/// <summary>
/// Runs a background task under a name and title until disposed.
/// </summary>
internal sealed partial class NamedWorker : IDisposable
{
  private readonly IIpcHandler handler;
  private readonly string title;
  private readonly string name;
  private bool disposed;

  /// <summary>
  /// Set me up, and start me.
  /// </summary>
  public NamedWorker(string name, IIpcHandler show, string title)
  {
    handler = show;
    this.title = title;
    this.name = name;
    disposed = false;
    // The worker is started from the constructor, before the caller holds a reference.
    Task.Run(bufl);
  }

  /// <summary>
  /// I am the name.
  /// </summary>
  public string GetName()
  {
    return name;
  }

  /// <summary>
  /// Explicit implementation, so Dispose is reachable only through an IDisposable reference.
  /// </summary>
  void IDisposable.Dispose()
  {
    // Dispose only sets the flag. The task is not awaited or cancelled here.
    disposed = true;
  }
}
