using System;
using PostSharp.Aspects;

/// <summary>
/// Marks the methods of the export settings service. No weaver runs here, so the marked methods
/// run as written.
/// </summary>
[Serializable]
internal sealed class ExportAspect : OnMethodBoundaryAspect
{
}
