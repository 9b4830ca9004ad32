/// <summary>
/// Creates a state object, typed only as object.
/// </summary>
interface IStateFactory
{
    object CreateState();
}
