/*
 * Wraps the Windows OpenGL wgl entry points for managed code, and runs tasks on
 * single-threaded-apartment threads. WglInterop keeps a static table of procedure names filled by
 * the static constructor. LoadProcAddresses fills a matching address array while a context is
 * current. IsProcAvailable reads that table, and SupportsExtension uses it to choose how to fetch
 * and cache the extension list; both the loader and SupportsExtension take one static lock.
 * StaTaskScheduler is separate: a fixed set of background STA threads drains a blocking queue
 * until Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DorveTo.Core.Common.Toolkit.Dependency;

/// <summary>
/// The header size is taken from the marshaller once, so it matches the unmanaged sequential
/// layout, padding included. For example, it is 24 bytes in a 64-bit process, where the pointer
/// aligns to offset 16, and 16 bytes in a 32-bit one.
/// </summary>
internal struct NativeHeader4 {
    public int sequence;
    public int reserved;
    public int mode;
    public IntPtr handle;
    public static readonly int Size = Marshal.SizeOf(typeof(NativeHeader4));
}

internal sealed partial class WglInterop {
    /// <summary>
    /// Parallel to procNames: slot i holds the address resolved for procNames[i], or IntPtr.Zero
    /// until LoadProcAddresses has run with a current context.
    /// </summary>
    private static IntPtr[] procAddresses;
    private static string[] procNames;
    /// <summary>
    /// Cache of extension names from the last query. It is empty if no query has run yet or the
    /// last query returned nothing, and in both cases the next SupportsExtension call queries
    /// again.
    /// </summary>
    private static readonly Dictionary<string, bool> extensions;
    private static readonly object syncRoot;

    [DllImport("OPENGL32.DLL", EntryPoint = "wglCreateContext", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern IntPtr wglCreateContext(IntPtr hdc);

    [DllImport("OPENGL32.DLL", EntryPoint = "wglDeleteContext", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern bool wglDeleteContext(IntPtr hglrc);

    [DllImport("OPENGL32.DLL", EntryPoint = "wglGetCurrentContext", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern IntPtr wglGetCurrentContext();

    [DllImport("OPENGL32.DLL", EntryPoint = "wglMakeCurrent", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern bool wglMakeCurrent(IntPtr hdc, IntPtr hglrc);

    [DllImport("OPENGL32.DLL", EntryPoint = "wglChoosePixelFormat", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int wglChoosePixelFormat(IntPtr hdc, ref NativeTextMetrics descriptor);

    [DllImport("OPENGL32.DLL", EntryPoint = "wglDescribePixelFormat", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int wglDescribePixelFormat(IntPtr hdc, int pixelFormat, int bytes, ref NativeTextMetrics descriptor);

    [DllImport("OPENGL32.DLL", EntryPoint = "wglGetCurrentDC", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern IntPtr wglGetCurrentDC();

    [DllImport("OPENGL32.DLL", EntryPoint = "wglGetProcAddress", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern IntPtr wglGetProcAddress(string name);

    [DllImport("OPENGL32.DLL", EntryPoint = "wglGetProcAddress", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern IntPtr wglGetProcAddress(IntPtr name);

    [DllImport("OPENGL32.DLL", EntryPoint = "wglGetPixelFormat", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int wglGetPixelFormat(IntPtr hdc);

    [DllImport("OPENGL32.DLL", EntryPoint = "wglSetPixelFormat", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern bool wglSetPixelFormat(IntPtr hdc, int pixelFormat, ref NativeTextMetrics descriptor);

    [DllImport("OPENGL32.DLL", EntryPoint = "wglSwapBuffers", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern bool wglSwapBuffers(IntPtr hdc);

    [DllImport("OPENGL32.DLL", EntryPoint = "wglShareLists", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern bool wglShareLists(IntPtr hglrc1, IntPtr hglrc2);

    static WglInterop() {
        extensions = new Dictionary<string, bool>();
        syncRoot = new object();
        procNames = new string[] {
            StringResolver.ResolveString(-1973085001),
            StringResolver.ResolveString(-1973085100),
            StringResolver.ResolveString(-1973085068),
            StringResolver.ResolveString(-1973085165),
            StringResolver.ResolveString(-1973085122),
            StringResolver.ResolveString(-1973084720),
            StringResolver.ResolveString(-1973084685),
            StringResolver.ResolveString(-1973084780),
            StringResolver.ResolveString(-1973084758),
            StringResolver.ResolveString(-1973084861),
            StringResolver.ResolveString(-1973084828),
            StringResolver.ResolveString(-1973084805),
            StringResolver.ResolveString(-1973084912),
            StringResolver.ResolveString(-1973084887),
            StringResolver.ResolveString(-1973084467),
            StringResolver.ResolveString(-1973084434),
            StringResolver.ResolveString(-1973084530),
            StringResolver.ResolveString(-1973084505),
            StringResolver.ResolveString(-1973084485),
            StringResolver.ResolveString(-1973084569),
            StringResolver.ResolveString(-1973084545),
            StringResolver.ResolveString(-1973084652),
            StringResolver.ResolveString(-1973084632),
            StringResolver.ResolveString(-1973084214),
            StringResolver.ResolveString(-1973084192),
            StringResolver.ResolveString(-1973084167),
            StringResolver.ResolveString(-1973084260),
        };
        procAddresses = new IntPtr[procNames.Length];
    }

    public static bool SupportsExtension(string name) {
        // Uses the device context current on the calling thread, so the result depends on which
        // context the caller has made current.
        IntPtr hdc = wglGetCurrentDC();
        return SupportsExtension(hdc, name);
    }

    public static bool SupportsExtension(IntPtr hdc, string name) {
        lock (syncRoot) {
            // The list is fetched only when the cache is empty. The device-context query is
            // preferred if its address was loaded, then the context query, else nothing, so before
            // LoadProcAddresses both checks fail and every lookup returns false.
            if (extensions.Count == 0) {
                bool hasDeviceQuery = IsProcAvailable(StringResolver.ResolveString(-1973085100));
                bool hasContextQuery = IsProcAvailable(StringResolver.ResolveString(-1973084434));
                string extensionList;
                if (hasDeviceQuery) {
                    extensionList = DeviceExtensionQuery.GetExtensions(hdc);
                } else if (hasContextQuery) {
                    extensionList = ContextExtensionQuery.GetExtensions();
                } else {
                    extensionList = string.Empty;
                }
                if (!string.IsNullOrEmpty(extensionList)) {
                    // Entries are split on single spaces, so "A B" adds A and B, each with the
                    // value true; the dictionary serves only as a set.
                    foreach (string extension in extensionList.Split(new char[] { ' ' })) {
                        extensions.Add(extension, true);
                    }
                }
            }
            // Read under the lock, so it cannot overlap another thread filling or clearing the set.
            return extensions.Count > 0 && extensions.ContainsKey(name);
        }
    }

    public static bool IsProcAvailable(string name) {
        // A name missing from the table gives index -1 and false; a listed name counts as
        // available only once its loaded address is non-zero.
        int index = Array.IndexOf<string>(procNames, name);
        return index >= 0 && procAddresses[index] != IntPtr.Zero;
    }

    /// <summary>
    /// Instance accessor over the static lock, so LoadProcAddresses and SupportsExtension exclude
    /// each other across every instance.
    /// </summary>
    private object GetSyncRoot() {
        return syncRoot;
    }

    internal static IntPtr GetProcAddress(string name) {
        // If IsValidAddress rejects the wgl result, the address is looked up in the module
        // instead, and that result is returned without a further check.
        IntPtr address = wglGetProcAddress(name);
        if (!IsValidAddress(address)) {
            address = NativeDisplay.GetProcAddress(NativeModuleFactory.GetModuleHandle(), name);
        }
        return address;
    }

    private static bool IsValidAddress(IntPtr address) {
        long value = address.ToInt64();
        // Zero and the small values -1 through 3 are rejected; for example, 2 is invalid and 4 is
        // valid.
        return value < -1L || value > 3L;
    }

    internal void LoadProcAddresses() {
        lock (GetSyncRoot()) {
            // Without a current context nothing is loaded, and the old addresses and cached
            // extensions stay unchanged.
            if (wglGetCurrentContext() != IntPtr.Zero) {
                for (int i = 0; i < procNames.Length; i++) {
                    procAddresses[i] = GetProcAddress(procNames[i]);
                }
                // Clearing after the reload makes the next SupportsExtension call query again
                // using the new addresses.
                extensions.Clear();
            }
        }
    }
}

/// <summary>
/// Runs queued tasks on a fixed pool of threads created in the single-threaded apartment; each
/// thread takes the next task from one shared blocking queue.
/// </summary>
public sealed class StaTaskScheduler : TaskScheduler, IDisposable {
    private readonly List<Thread> threads;
    private BlockingCollection<Task> tasks;

    public StaTaskScheduler(int threadCount) {
        if (threadCount < 1) {
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973135810));
        }
        tasks = new BlockingCollection<Task>();
        threads = Enumerable.Range(0, threadCount).Select(i => {
            // Background threads do not keep the process alive. The apartment must be set before
            // Start, so all threads are built first and started afterwards.
            Thread thread = new Thread(Run) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            return thread;
        }).ToList();
        threads.ForEach(thread => thread.Start());
    }

    public override int MaximumConcurrencyLevel {
        get {
            return threads.Count;
        }
    }

    public void Dispose() {
        // A null queue marks an earlier Dispose, so a second call does nothing.
        if (tasks != null) {
            // CompleteAdding lets each thread's consuming loop finish the tasks already queued and
            // then end, so each Join returns once the queue is drained.
            tasks.CompleteAdding();
            foreach (Thread thread in threads) {
                thread.Join();
            }
            tasks.Dispose();
            tasks = null;
        }
    }

    protected override void QueueTask(Task task) {
        tasks.Add(task);
    }

    protected override IEnumerable<Task> GetScheduledTasks() {
        // Snapshot of the tasks still waiting; tasks a thread has already taken are not included.
        return tasks.ToArray();
    }

    protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) {
        // Inlining is allowed on any STA thread, not only this scheduler's own; from an MTA thread
        // the task is left to the queue.
        if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA) {
            return TryExecuteTask(task);
        }
        return false;
    }

    private void Run() {
        // Blocks while the queue is empty, and ends once adding is complete and no tasks remain.
        foreach (Task task in tasks.GetConsumingEnumerable()) {
            TryExecuteTask(task);
        }
    }
}

