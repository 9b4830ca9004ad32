internal abstract class INativeSession : ObservableItem
{
  public override void Reset()
  {
    // Each call runs on a new instance that is not kept afterwards.
    new GlApi().__nb27f2d28ecfa46c157c3d66e();
    new HandleCheck().__nb27f2d28ecfa46c157c3d66e();
    new CallSource().__nb27f2d28ecfa46c157c3d66e();
    new StepSource().__nb27f2d28ecfa46c157c3d66e();
    new ExportCheck().__nb27f2d28ecfa46c157c3d66e();
  }
}
