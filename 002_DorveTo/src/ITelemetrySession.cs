/*
 * Disposable telemetry session. CreateContext gives a NamedCount, StartActivity returns a
 * ProjectItemEntry, and one of three EndActivity overloads closes that entry with a response, an
 * exception or explicit error details.
 */
using System;
using System.Collections.Generic;

interface ITelemetrySession : IDisposable
{
    IItemContainer GetContainer();

    NamedCount CreateContext();

    ProjectItemEntry StartActivity(NamedCount context, string name);

    ProjectItemEntry StartActivityWithTags(NamedCount context, string name, IEnumerable<string> tags);

    void EndActivity(ProjectItemEntry activity, ApiResponse response);

    void EndActivity(ProjectItemEntry activity, Exception exception);

    void EndActivity(ProjectItemEntry activity, AxisKind kind, ErrorCategory category, string code, string message);
}
