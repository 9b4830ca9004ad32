using System;

/// <summary>
/// The set of event kinds a macOS event tap listens to (CGEventMask): bit n stands for the
/// RunLoopEventKind of value n.
/// </summary>
[Flags]
internal enum RunLoopContextId : ulong
{
}
