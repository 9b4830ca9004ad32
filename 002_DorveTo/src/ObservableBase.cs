/// <summary>
/// Base of the sign-in parameter records that carry a user's credentials.
/// </summary>
internal abstract class ObservableBase
{
}
