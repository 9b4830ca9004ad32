/// <summary>
/// Creates the input handler of an input mode.
/// </summary>
internal interface IInputHandlerFactory
{
    IAsyncWorkflow Create(DorveTo.Core.Common.Domain.Input.InputMode mode);
}
