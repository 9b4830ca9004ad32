using System.Collections.Generic;

internal sealed partial class SyncStep : IScopeTarget
{
    public void SetLabel(StepKind step)
    {
        var labels = new Dictionary<StepKind, string>
        {
            { StepKind.Preparing, StringResolver.ResolveString(-1973308342) },
            { StepKind.Uploading, StringResolver.ResolveString(-1973416498) },
            { StepKind.Downloading, StringResolver.ResolveString(-1973416489) },
            { StepKind.Verifying, StringResolver.ResolveString(-1973416484) },
            { StepKind.Finished, StringResolver.ResolveString(-1973416466) }
        };

        this[StringResolver.ResolveString(-1973416452)] = labels[step];
    }
}
