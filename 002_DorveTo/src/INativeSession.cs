/// <summary>
/// Reset creates five objects in a fixed order and calls Execute on each.
/// </summary>
internal abstract class INativeSession : ObservableItem
{
  public override void Reset()
  {
    new GlApi().Execute();
    new HandleCheck().Execute();
    new CallSource().Execute();
    new StepSource().Execute();
    new ExportCheck().Execute();
  }
}
