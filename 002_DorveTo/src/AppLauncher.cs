// Plain stand-in for what ServiceRegistrations maps IWorkspaceOps to. Nothing in this source takes
// an IWorkspaceOps or calls any of its members, and nothing shows what they do, so none is made up
// here: each member refuses with NotSupportedException.
using System;

internal sealed class AppLauncher : IWorkspaceOps
{
    public bool IsReady() => throw Refusal();

    public void Open(string path) => throw Refusal();

    public void Save(string path, string name, string user, string comment) => throw Refusal();

    public bool Exists(string path) => throw Refusal();

    public bool Compare(string path, string name, string user, string comment) => throw Refusal();

    public bool TryRead(out string value, out bool first, out bool second) => throw Refusal();

    public bool SetFlag(bool value) => throw Refusal();

    public bool IsDirty() => throw Refusal();

    public bool IsLocked() => throw Refusal();

    public bool CanUndo() => throw Refusal();

    public bool CanRedo() => throw Refusal();

    private static NotSupportedException Refusal() => new NotSupportedException("AppLauncher: what IWorkspaceOps does is not part of this source.");
}
