/*
 * Reset runs three setup steps in a fixed order: CallSource, then StepSource, then ExportCheck.
 */
using System.Diagnostics;

internal abstract class StartupSequence : ObservableItem
{
    public override void Reset()
    {
        var stopWatch = Stopwatch.StartNew();

        new CallSource().Execute();
        new StepSource().Execute();
        new ExportCheck().Execute();
    }
}
