/// <summary>
/// Maps IPagedSource, IJobSource and ISelectionEditor each to StepResult in the supplied registry.
/// </summary>
static class PipelineSteps
{
    public static void RunSteps(ITypeRegistry registry)
    {
        registry.RegisterMapping<IPagedSource, StepResult>();
        registry.RegisterMapping<IJobSource, StepResult>();
        registry.RegisterMapping<ISelectionEditor, StepResult>();
    }
}
