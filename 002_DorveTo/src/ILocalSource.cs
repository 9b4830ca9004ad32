/// <summary>
/// The view that shows the progress of loading a project.
/// </summary>
internal interface ILocalSource : IAsyncCommands3
{
}
