using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using DorveTo.Core.Common.Toolkit.Ipc;
using Newtonsoft.Json;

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
    Task.Run(ServeAsync);
  }

  /// <summary>
  /// Serves the pipe of this name until disposed: each connection brings one message, as a line of
  /// JSON, and gets the handler's result back the same way.
  /// </summary>
  private async Task ServeAsync()
  {
    while (!disposed)
    {
      try
      {
        using (var pipe = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
        {
          await pipe.WaitForConnectionAsync().ConfigureAwait(false);
          var reader = new StreamReader(pipe);
          var message = JsonConvert.DeserializeObject<IpcMessage>(await reader.ReadLineAsync().ConfigureAwait(false) ?? "null");
          IpcResult result = message != null
            ? handler.HandleMessage(message)
            : new IpcResult { ErrorMessage = "No message was received." };
          var writer = new StreamWriter(pipe) { AutoFlush = true };
          await writer.WriteLineAsync(JsonConvert.SerializeObject(result)).ConfigureAwait(false);
          pipe.WaitForPipeDrain();
        }
      }
      catch (Exception e)
      {
        ExceptionReporter.LogException(e, false);
        await Task.Delay(1000).ConfigureAwait(false);
      }
    }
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
