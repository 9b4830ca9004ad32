/// <summary>
/// The request record that one of ILayerProcessor's ExecuteAsync overloads takes; its callers read
/// none of its members.
/// </summary>
internal sealed class ChangeNotificationSink
{
}
