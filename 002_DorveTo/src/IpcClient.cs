/*
 * Sends one request to a named-pipe server and waits a bounded time for the reply. SendRequest
 * connects and builds an IpcMessage. It then runs IpcRequestState.Exchange on the thread pool,
 * which writes one JSON line and reads one JSON line back. WaitForResult polls that task, and
 * SendRequest disposes the pipe afterwards. A failed connection, a faulted task or a timeout all
 * give null instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using DorveTo.Core.Common.Toolkit.Ipc;
using Newtonsoft.Json;

internal sealed partial class IpcClient
{
    private readonly string _pipeName;
    private readonly string _senderName;
    private readonly string _context;

    public IpcClient(string pipeName, string senderName, string context)
    {
        _pipeName = pipeName;
        _senderName = senderName;
        _context = context;
    }

    public IpcResult SendRequest(string methodName, IReadOnlyDictionary<string, string> parameters)
    {
        var state = new IpcRequestState();
        state.Client = this;
        // The impersonation level Impersonation lets the server act with this client's identity;
        // the server name comes from a resolved string.
        state.Pipe = new NamedPipeClientStream(StringResolver.ResolveString(-1973322083), _pipeName,
            PipeDirection.InOut, PipeOptions.None, TokenImpersonationLevel.Impersonation);
        if (!TryConnect(state.Pipe))
        {
            return null;
        }

        // ToDictionary builds a new Dictionary, so the message does not keep a reference to the
        // caller's dictionary.
        Dictionary<string, string> values = parameters.ToDictionary(pair => pair.Key, pair => pair.Value);
        state.Message = new IpcMessage { SenderName = _senderName, MethodName = methodName, Parameters = values };
        IpcResult result = WaitForResult(Task.Run<IpcResult>(state.Exchange));
        state.Pipe.Dispose();
        return result;
    }

    private static IpcResult WaitForResult(Task<IpcResult> task)
    {
        // Ten checks with sleeps of 100, 200 … 1000 ms between them, about 5.5 s in all, before
        // giving up with null.
        for (int attempt = 0; attempt < 10; attempt++)
        {
            if (task.IsCompleted)
            {
                if (task.IsFaulted)
                {
                    return null;
                }
                return task.Result;
            }
            Thread.Sleep(100 * (attempt + 1));
        }
        return null;
    }

    private static bool TryConnect(NamedPipeClientStream pipe)
    {
        try
        {
            // Connect throws when the 2000 ms timeout passes; the catch turns that and any other
            // failure into false.
            pipe.Connect(2000);
            return pipe.IsConnected;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private sealed partial class IpcRequestState
    {
        public NamedPipeClientStream Pipe;
        public IpcMessage Message;
        public IpcClient Client;

        /// <summary>
        /// Sends the message as a line of JSON and reads the result back the same way.
        /// </summary>
        public IpcResult Exchange()
        {
            // AutoFlush pushes the line onto the pipe at once, so the server has the request
            // before this side blocks in ReadLine.
            var writer = new System.IO.StreamWriter(Pipe) { AutoFlush = true };
            writer.WriteLine(JsonConvert.SerializeObject(Message));
            var reader = new System.IO.StreamReader(Pipe);
            // A closed pipe makes ReadLine return null, and the "null" fallback deserializes to a
            // null result.
            return JsonConvert.DeserializeObject<IpcResult>(reader.ReadLine() ?? "null");
        }
    }
}
